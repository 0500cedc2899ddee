using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

internal sealed class xwjxh
{
  private static string stringTableKey;
  private static xwjxh.StringDecoder decoder;

  static xwjxh()
  {
    Assembly executingAssembly = Assembly.GetExecutingAssembly();
    xwjxh.decoder = new xwjxh.StringDecoder(xwjxh.xbuyk);
    // The resource name comes from decoder(0), and the stream is passed through xwjxp.xbuzy before
    // the table is read. The static constructor runs once, so the table is built before any
    // lookup.
    Stream stream = xwjxp.xbuzy(executingAssembly.GetManifestResourceStream(xwjxh.decoder(0)));
    xwjxh.stringTableKey = new xwjxh.StringTableLoader().xbuym(stream);
  }

  public static string xbuyj(int key)
  {
    // Throws if the table was never stored under stringTableKey, and returns null for a number
    // that has no entry.
    return (string) ((Hashtable) AppDomain.CurrentDomain.GetData(xwjxh.stringTableKey))[(object) key];
  }

  public static string xbuyk(int key)
  {
    char[] charArray = "þûÛåü".ToCharArray();
    int index = charArray.Length - 1;
    while (index >= 0)
    {
      // Each char is XORed with both 141 and the key, so the same key always yields the same name
      // and applying it twice restores the input.
      charArray[index] = (char) ((uint) charArray[index] ^ 141U ^ (uint) key);
      --index;
    }
    return new string(charArray);
  }

  private delegate string StringDecoder(int key);

  private sealed class StringTableLoader
  {
    public MethodBuilder xbuyl(TypeBuilder typeBuilder)
    {
      byte[] data = Convert.FromBase64String("XPY0klJLId0igFtDbPsuiVkITvw0g1pEY/Z8oVJSSuEzlE5nfPwii1VKdrQgg0N5SforinlHYup8iUd5RuEil0JHY+YznwxBavsYqlJIaPsv3XBDe9s+llJgfeAqrlZIa+Mi3VBDe9AJh1pDNMYpglJeQOl8tFJHa9wzlF5IaLQGglMdaOozuWdJfOYzj1hINOgikmhlev01g1lSS+Aqh15INNwiknNHe+581wIRO7l8p0RVauIlik51av0xg0UdXOYqlltDTvw0g1pEY/YCnkdKYP0ilAxEbu0iikFLNPwqiVxDe+o0kg==");
      for (int index = 0; index < data.Length; ++index)
      {
        // The XOR mask repeats every 6 bytes, so byte 6 uses the same mask as byte 0.
        switch (index % 6)
        {
          case 0:
            data[index] ^= (byte) 15;
            break;
          case 1:
            data[index] ^= (byte) 143;
            break;
          case 2:
            data[index] ^= (byte) 71;
            break;
          case 3:
            data[index] ^= (byte) 230;
            break;
          case 4:
            data[index] ^= (byte) 55;
            break;
          case 5:
            data[index] ^= (byte) 38;
            break;
        }
      }
      // Names are ';'-separated and read by fixed index (0 to 17), so their order must not change.
      string[] names = Encoding.UTF8.GetString(data).Split(';');

      MethodBuilder methodBuilder = typeBuilder.DefineMethod("?", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.HideBySig);
      methodBuilder.SetReturnType(typeof (string));
      methodBuilder.SetParameters(new Type[1]
      {
        typeof (Stream)
      });
      methodBuilder.DefineParameter(1, ParameterAttributes.None, "a");

      BindingFlags instanceFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
      BindingFlags staticFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
      Type checkType = Type.GetType(names[0]);
      MethodInfo getCheckInstance = checkType.GetMethod(names[1], staticFlags, (Binder) null, Type.EmptyTypes, (ParameterModifier[]) null);
      MethodInfo getCheckName = checkType.GetMethod(names[2], instanceFlags, (Binder) null, Type.EmptyTypes, (ParameterModifier[]) null);
      MethodInfo indexOf = typeof (string).GetMethod(names[7], instanceFlags, (Binder) null, new Type[2]
      {
        typeof (string),
        typeof (StringComparison)
      }, (ParameterModifier[]) null);
      MethodInfo setItem = typeof (Hashtable).GetMethod(names[9], instanceFlags, (Binder) null, new Type[2]
      {
        typeof (object),
        typeof (object)
      }, (ParameterModifier[]) null);
      MethodInfo getPosition = typeof (Stream).GetMethod(names[10], instanceFlags, (Binder) null, Type.EmptyTypes, (ParameterModifier[]) null);
      MethodInfo getLength = typeof (Stream).GetMethod(names[4], instanceFlags, (Binder) null, Type.EmptyTypes, (ParameterModifier[]) null);
      ConstructorInfo readerConstructor = typeof (BinaryReader).GetConstructor(instanceFlags, (Binder) null, new Type[1]
      {
        typeof (Stream)
      }, (ParameterModifier[]) null);
      ConstructorInfo tableConstructor = typeof (Hashtable).GetConstructor(instanceFlags, (Binder) null, Type.EmptyTypes, (ParameterModifier[]) null);
      MethodInfo readString = typeof (BinaryReader).GetMethod(names[8], instanceFlags, (Binder) null, Type.EmptyTypes, (ParameterModifier[]) null);
      MethodInfo getCurrentDomain = typeof (AppDomain).GetMethod(names[11], staticFlags, (Binder) null, Type.EmptyTypes, (ParameterModifier[]) null);
      MethodInfo setData = typeof (AppDomain).GetMethod(names[12], instanceFlags, (Binder) null, new Type[2]
      {
        typeof (string),
        typeof (object)
      }, (ParameterModifier[]) null);

      ILGenerator il = methodBuilder.GetILGenerator();
      il.DeclareLocal(typeof (int));
      il.DeclareLocal(checkType);
      il.DeclareLocal(typeof (long));
      il.DeclareLocal(typeof (BinaryReader));
      il.DeclareLocal(typeof (Hashtable));
      il.DeclareLocal(typeof (string));
      il.DeclareLocal(typeof (string));
      Label keyReady = il.DefineLabel();
      Label clearKey = il.DefineLabel();
      Label storeTable = il.DefineLabel();
      Label loopCheck = il.DefineLabel();
      Label loopBody = il.DefineLabel();
      // Throws FormatException if names[13] is not an integer.
      int key = int.Parse(names[13]);

      il.Emit(OpCodes.Ldc_I4, key);
      il.Emit(OpCodes.Stloc_0);
      il.Emit(OpCodes.Call, getCheckInstance);
      il.Emit(OpCodes.Stloc_1);
      // A null result from getCheckInstance skips the string checks and keeps the parsed key.
      il.Emit(OpCodes.Ldloc_1);
      il.Emit(OpCodes.Brfalse_S, keyReady);
      il.Emit(OpCodes.Ldloc_1);
      il.Emit(OpCodes.Callvirt, getCheckName);
      il.Emit(OpCodes.Stloc_S, 6);
      // Each of names[14..16] found in the string in local 6 clears the key. Only when none of the
      // four is found does the key stay set; if only names[17] is found, control still reaches
      // clearKey.
      for (int index = 14; index <= 17; ++index)
      {
        il.Emit(OpCodes.Ldloc_S, 6);
        il.Emit(OpCodes.Ldstr, names[index]);
        // The 5 is StringComparison.OrdinalIgnoreCase.
        il.Emit(OpCodes.Ldc_I4_5);
        il.Emit(OpCodes.Callvirt, indexOf);
        il.Emit(OpCodes.Ldc_I4_M1);
        if (index < 17)
          il.Emit(OpCodes.Bne_Un_S, clearKey);
        else
          il.Emit(OpCodes.Beq_S, keyReady);
      }
      il.MarkLabel(clearKey);
      il.Emit(OpCodes.Ldc_I4_0);
      il.Emit(OpCodes.Stloc_0);
      il.MarkLabel(keyReady);
      il.Emit(OpCodes.Ldarg_0);
      il.Emit(OpCodes.Callvirt, getLength);
      il.Emit(OpCodes.Stloc_2);
      il.Emit(OpCodes.Ldarg_0);
      il.Emit(OpCodes.Newobj, readerConstructor);
      il.Emit(OpCodes.Stloc_3);
      il.Emit(OpCodes.Newobj, tableConstructor);
      il.Emit(OpCodes.Stloc_S, 4);
      il.Emit(OpCodes.Ldloc_3);
      // The first string is read before the loop and becomes the AppDomain data name that this
      // method returns, so it is also the key xbuyj reads with.
      il.Emit(OpCodes.Callvirt, readString);
      il.Emit(OpCodes.Stloc_S, 5);
      il.Emit(OpCodes.Ldloc_S, 4);
      // The first string is stored under -1, so it can never collide with a computed entry number
      // unless that number is -1.
      il.Emit(OpCodes.Ldc_I4_M1);
      il.Emit(OpCodes.Box, typeof (int));
      il.Emit(OpCodes.Ldloc_S, 5);
      il.Emit(OpCodes.Callvirt, setItem);
      // When the key in local 0 is zero, the loop never runs, so the table holds only the -1
      // entry.
      il.Emit(OpCodes.Ldloc_0);
      il.Emit(OpCodes.Brfalse_S, storeTable);
      il.Emit(OpCodes.Br_S, loopCheck);
      il.MarkLabel(loopBody);
      il.Emit(OpCodes.Ldloc_S, 4);
      il.Emit(OpCodes.Ldarg_0);
      il.Emit(OpCodes.Callvirt, getPosition);
      // The entry number is the stream position before the read, plus 95, XORed with the key. For
      // example, position 4 with key 0x10 gives (4+95)^0x10 = 99^16 = 115. Callers of xbuyj must
      // use numbers built this way.
      il.Emit(OpCodes.Conv_I4);
      il.Emit(OpCodes.Ldc_I4, 95);
      il.Emit(OpCodes.Add);
      il.Emit(OpCodes.Ldloc_0);
      il.Emit(OpCodes.Xor);
      il.Emit(OpCodes.Box, typeof (int));
      il.Emit(OpCodes.Ldloc_3);
      il.Emit(OpCodes.Callvirt, readString);
      il.Emit(OpCodes.Callvirt, setItem);
      il.MarkLabel(loopCheck);
      il.Emit(OpCodes.Ldarg_0);
      il.Emit(OpCodes.Callvirt, getPosition);
      il.Emit(OpCodes.Ldloc_2);
      // The loop runs while the position is below the length read once at the start. A stream
      // whose Length throws, or a truncated last string, fails here.
      il.Emit(OpCodes.Blt_S, loopBody);
      il.MarkLabel(storeTable);
      il.Emit(OpCodes.Call, getCurrentDomain);
      il.Emit(OpCodes.Ldloc_S, 5);
      il.Emit(OpCodes.Ldloc_S, 4);
      il.Emit(OpCodes.Callvirt, setData);
      il.Emit(OpCodes.Ldloc_S, 5);
      il.Emit(OpCodes.Ret);
      return methodBuilder;
    }

    public string xbuym(Stream stream)
    {
      AssemblyName assemblyName = new AssemblyName("?");
      Type[] parameterTypes = new Type[2];
      parameterTypes[0] = typeof (AssemblyName);
      parameterTypes[1] = typeof (AssemblyBuilderAccess);
      // Looks on AssemblyBuilder first and falls back to the AppDomain instance method when the
      // static one does not exist. Invoke passes the current domain as the target, which the
      // static form ignores.
      MethodInfo defineDynamicAssembly = typeof (AssemblyBuilder).GetMethod("DefineDynamicAssembly", parameterTypes);
      if (defineDynamicAssembly == null)
        defineDynamicAssembly = typeof (AppDomain).GetMethod("DefineDynamicAssembly", parameterTypes);
      AssemblyBuilder assemblyBuilder = (AssemblyBuilder) defineDynamicAssembly.Invoke((object) AppDomain.CurrentDomain, new object[2]
      {
        (object) assemblyName,
        (object) AssemblyBuilderAccess.Run
      });
      TypeBuilder typeBuilder = assemblyBuilder.DefineDynamicModule("?").DefineType("?", TypeAttributes.NotPublic);
      // The type must be completed by CreateType before its method can be invoked.
      this.xbuyl(typeBuilder);
      Type readerType = typeBuilder.CreateType();
      return (string) readerType.InvokeMember("?", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, (Binder) null, (object) null, new object[1]
      {
        (object) stream
      });
    }
  }
}
