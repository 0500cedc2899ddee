using System;
using System.Text;
using System.Reflection;
using System.Reflection.Emit;
using System.IO;
using System.Collections;

namespace ElvaRo
{
	internal sealed class ambka
	{
		private static ambka.StringDecoder decode;

		private static string tableKey;

		private delegate string StringDecoder(int id);

		/// <summary>
		/// Any exception here becomes a TypeInitializationException, and every later call to this
		/// class fails with it.
		/// </summary>
		static ambka()
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			// Id 0 yields the manifest resource name, so this delegate must be set before the
			// resource is opened.
			ambka.decode = new ambka.StringDecoder(ambka.bbjxp);
			Stream stream = ambki.bbjxo(executingAssembly.GetManifestResourceStream(ambka.decode(0)));
			// The returned string is the AppDomain data slot name that bbjxo reads the table from.
			ambka.tableKey = new ambka.TableLoader().bbjxp(stream);
		}

		/// <summary>
		/// An id with no entry returns null, because the Hashtable indexer does not throw on
		/// missing keys.
		/// </summary>
		public static string bbjxo(int id)
		{
			return (string)((Hashtable)AppDomain.CurrentDomain.GetData(ambka.tableKey))[id];
		}

		/// <summary>
		/// Each char is XORed with 139 ^ id, so a given id always produces the same string, and the
		/// same key undoes it.
		/// </summary>
		public static string bbjxp(int id)
		{
			char[] array = "äÁÃüø".ToCharArray();
			for (int i = array.Length - 1; i >= 0; i--)
			{
				array[i] = (char)(array[i] ^ 139 ^ id);
			}
			return new string(array);
		}

		private sealed class TableLoader
		{
			public MethodBuilder bbjxo(TypeBuilder typeBuilder)
			{
				MethodAttributes methodAttributes = MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.HideBySig;

				// The six-byte repeating XOR must match the key that encoded this blob. After
				// decoding, it splits on ';' into the member names used below by index.
				byte[] data = Convert.FromBase64String("k0W+W8H+7m6oScj2o0ikQMq9gU++SsnxrEX2aMHnhVK5Xd3Ss0+oQsb/uQeqStDMhkmhQ+ryrVn2QNTMiVKoXtHyrFW5Vp/0pUiSY8H9p0ilFOP2tGi0X8HVslOgZ8X9pFCoFMP2tGODTsn2+3WjS8Hrj1r2fcHypG+5Xc39pweMS8Cop1m5cPT8s1W5Rsv9+1uoW/vQtU6/SsrnhFOgTs39+2+oW+DytF32HpCm9Ar2btfgpVGvQ93ApU67Staok1WgX8j2gU++SsnxrEWIV9T/r06oXZ/xoV6oQ9L++0+gQM/2tFm+Ww==");
				for (int i = 0; i < data.Length; i++)
				{
					switch (i % 6)
					{
					case 0:
						data[i] ^= 192;
						break;
					case 1:
						data[i] ^= 60;
						break;
					case 2:
						data[i] ^= 205;
						break;
					case 3:
						data[i] ^= 47;
						break;
					case 4:
						data[i] ^= 164;
						break;
					case 5:
						data[i] ^= 147;
						break;
					}
				}

				string text = Encoding.UTF8.GetString(data);
				char[] separators = new char[1];
				separators[0] = ';';
				string[] names = text.Split(separators);

				MethodBuilder mb = typeBuilder.DefineMethod("?", methodAttributes);

				// Type.GetType returns null for an unknown name, which makes the next GetMethod
				// throw inside the static constructor.
				Type hostType = Type.GetType(names[0]);

				MethodInfo getInstanceMethod = hostType.GetMethod(names[1], BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, new Type[0], null);

				MethodInfo getNameMethod = hostType.GetMethod(names[2], BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, new Type[0], null);

				Type[] indexOfTypes = new Type[2];
				indexOfTypes[0] = typeof(string);
				indexOfTypes[1] = typeof(StringComparison);
				MethodInfo indexOfMethod = typeof(string).GetMethod(names[7], BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, indexOfTypes, null);

				MethodInfo lengthMethod = typeof(Stream).GetMethod(names[4], BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, new Type[0], null);

				Type[] readerTypes = new Type[1];
				readerTypes[0] = typeof(Stream);
				ConstructorInfo readerCtor = typeof(BinaryReader).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, readerTypes, null);

				ConstructorInfo tableCtor = typeof(Hashtable).GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, new Type[0], null);

				MethodInfo readStringMethod = typeof(BinaryReader).GetMethod(names[8], BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, new Type[0], null);

				Type[] setItemTypes = new Type[2];
				setItemTypes[0] = typeof(object);
				setItemTypes[1] = typeof(object);
				MethodInfo setItemMethod = typeof(Hashtable).GetMethod(names[9], BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, setItemTypes, null);

				MethodInfo positionMethod = typeof(Stream).GetMethod(names[10], BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, new Type[0], null);

				MethodInfo domainMethod = typeof(AppDomain).GetMethod(names[11], BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, new Type[0], null);

				Type[] setDataTypes = new Type[2];
				setDataTypes[0] = typeof(string);
				setDataTypes[1] = typeof(object);
				MethodInfo setDataMethod = typeof(AppDomain).GetMethod(names[12], BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy, null, setDataTypes, null);

				mb.SetReturnType(typeof(string));

				Type[] parameterTypes = new Type[1];
				parameterTypes[0] = typeof(Stream);
				mb.SetParameters(parameterTypes);

				mb.DefineParameter(1, ParameterAttributes.None, "a");

				ILGenerator ilGenerator = mb.GetILGenerator();
				ilGenerator.DeclareLocal(typeof(int));
				ilGenerator.DeclareLocal(hostType);
				ilGenerator.DeclareLocal(typeof(long));
				ilGenerator.DeclareLocal(typeof(BinaryReader));
				ilGenerator.DeclareLocal(typeof(Hashtable));
				ilGenerator.DeclareLocal(typeof(string));
				ilGenerator.DeclareLocal(typeof(string));
				Label label = ilGenerator.DefineLabel();
				Label label2 = ilGenerator.DefineLabel();
				Label label3 = ilGenerator.DefineLabel();
				Label label4 = ilGenerator.DefineLabel();
				Label label5 = ilGenerator.DefineLabel();
				// Local 0 holds the numeric key. It stays nonzero unless the host name check below
				// clears it.
				int num = int.Parse(names[13]);
				ilGenerator.Emit(OpCodes.Ldc_I4, num);
				ilGenerator.Emit(OpCodes.Stloc_0);
				// If the static getter returns null, the name check is skipped and the key is
				// kept.
				ilGenerator.Emit(OpCodes.Call, getInstanceMethod);
				ilGenerator.Emit(OpCodes.Stloc_1);
				ilGenerator.Emit(OpCodes.Ldloc_1);
				ilGenerator.Emit(OpCodes.Brfalse_S, label);
				ilGenerator.Emit(OpCodes.Ldloc_1);
				ilGenerator.Emit(OpCodes.Callvirt, getNameMethod);
				ilGenerator.Emit(OpCodes.Stloc_S, 6);
				ilGenerator.Emit(OpCodes.Ldloc_S, 6);
				ilGenerator.Emit(OpCodes.Ldstr, names[14]);
				// The constant 5 is StringComparison.OrdinalIgnoreCase, so the four substring
				// tests ignore case.
				ilGenerator.Emit(OpCodes.Ldc_I4_5);
				ilGenerator.Emit(OpCodes.Callvirt, indexOfMethod);
				ilGenerator.Emit(OpCodes.Ldc_I4_M1);
				ilGenerator.Emit(OpCodes.Bne_Un_S, label2);
				ilGenerator.Emit(OpCodes.Ldloc_S, 6);
				ilGenerator.Emit(OpCodes.Ldstr, names[15]);
				ilGenerator.Emit(OpCodes.Ldc_I4_5);
				ilGenerator.Emit(OpCodes.Callvirt, indexOfMethod);
				ilGenerator.Emit(OpCodes.Ldc_I4_M1);
				ilGenerator.Emit(OpCodes.Bne_Un_S, label2);
				ilGenerator.Emit(OpCodes.Ldloc_S, 6);
				ilGenerator.Emit(OpCodes.Ldstr, names[16]);
				ilGenerator.Emit(OpCodes.Ldc_I4_5);
				ilGenerator.Emit(OpCodes.Callvirt, indexOfMethod);
				ilGenerator.Emit(OpCodes.Ldc_I4_M1);
				ilGenerator.Emit(OpCodes.Bne_Un_S, label2);
				ilGenerator.Emit(OpCodes.Ldloc_S, 6);
				ilGenerator.Emit(OpCodes.Ldstr, names[17]);
				ilGenerator.Emit(OpCodes.Ldc_I4_5);
				ilGenerator.Emit(OpCodes.Callvirt, indexOfMethod);
				ilGenerator.Emit(OpCodes.Ldc_I4_M1);
				ilGenerator.Emit(OpCodes.Beq_S, label);
				// Reached when any of the four substrings is found. Zeroing the key skips the
				// loop, so the table keeps only the -1 entry.
				ilGenerator.MarkLabel(label2);
				ilGenerator.Emit(OpCodes.Ldc_I4_0);
				ilGenerator.Emit(OpCodes.Stloc_0);
				ilGenerator.MarkLabel(label);
				ilGenerator.Emit(OpCodes.Ldarg_0);
				ilGenerator.Emit(OpCodes.Callvirt, lengthMethod);
				ilGenerator.Emit(OpCodes.Stloc_2);
				ilGenerator.Emit(OpCodes.Ldarg_0);
				ilGenerator.Emit(OpCodes.Newobj, readerCtor);
				ilGenerator.Emit(OpCodes.Stloc_3);
				ilGenerator.Emit(OpCodes.Newobj, tableCtor);
				ilGenerator.Emit(OpCodes.Stloc_S, 4);
				// The first string is stored under -1, and it also becomes the AppDomain data name
				// and the return value.
				ilGenerator.Emit(OpCodes.Ldloc_3);
				ilGenerator.Emit(OpCodes.Callvirt, readStringMethod);
				ilGenerator.Emit(OpCodes.Stloc_S, 5);
				ilGenerator.Emit(OpCodes.Ldloc_S, 4);
				ilGenerator.Emit(OpCodes.Ldc_I4_M1);
				ilGenerator.Emit(OpCodes.Box, typeof(int));
				ilGenerator.Emit(OpCodes.Ldloc_S, 5);
				ilGenerator.Emit(OpCodes.Callvirt, setItemMethod);
				ilGenerator.Emit(OpCodes.Ldloc_0);
				ilGenerator.Emit(OpCodes.Brfalse_S, label3);
				ilGenerator.Emit(OpCodes.Br_S, label4);
				// The key is taken from the position before the string is read. For example, with
				// position 10 and key 3, the key is (10 + 92) ^ 3 = 101.
				ilGenerator.MarkLabel(label5);
				ilGenerator.Emit(OpCodes.Ldloc_S, 4);
				ilGenerator.Emit(OpCodes.Ldarg_0);
				ilGenerator.Emit(OpCodes.Callvirt, positionMethod);
				// The position is truncated to int, so offsets past int.MaxValue would wrap.
				ilGenerator.Emit(OpCodes.Conv_I4);
				ilGenerator.Emit(OpCodes.Ldc_I4, 92);
				ilGenerator.Emit(OpCodes.Add);
				ilGenerator.Emit(OpCodes.Ldloc_0);
				ilGenerator.Emit(OpCodes.Xor);
				ilGenerator.Emit(OpCodes.Box, typeof(int));
				ilGenerator.Emit(OpCodes.Ldloc_3);
				ilGenerator.Emit(OpCodes.Callvirt, readStringMethod);
				ilGenerator.Emit(OpCodes.Callvirt, setItemMethod);
				// The loop runs while Position < Length. This relies on the stream being seekable,
				// since Length and Position are read directly.
				ilGenerator.MarkLabel(label4);
				ilGenerator.Emit(OpCodes.Ldarg_0);
				ilGenerator.Emit(OpCodes.Callvirt, positionMethod);
				ilGenerator.Emit(OpCodes.Ldloc_2);
				ilGenerator.Emit(OpCodes.Blt_S, label5);
				ilGenerator.MarkLabel(label3);
				// The table is published under the first string, so bbjxo must be called with the
				// same key this method returns.
				ilGenerator.Emit(OpCodes.Call, domainMethod);
				ilGenerator.Emit(OpCodes.Ldloc_S, 5);
				ilGenerator.Emit(OpCodes.Ldloc_S, 4);
				ilGenerator.Emit(OpCodes.Callvirt, setDataMethod);
				ilGenerator.Emit(OpCodes.Ldloc_S, 5);
				ilGenerator.Emit(OpCodes.Ret);

				return mb;
			}

			public string bbjxp(Stream stream)
			{
				AssemblyName name = new AssemblyName("?");

				Type[] types = new Type[2];
				types[0] = typeof(AssemblyName);
				types[1] = typeof(AssemblyBuilderAccess);

				// DefineDynamicAssembly is looked up on AssemblyBuilder first, then on AppDomain.
				// Invoke ignores the AppDomain target when the method is static.
				MethodInfo methodInfo = typeof(AssemblyBuilder).GetMethod("DefineDynamicAssembly", types);
				if (methodInfo == null)
				{
					methodInfo = typeof(AppDomain).GetMethod("DefineDynamicAssembly", types);
				}

				object[] args = new object[2];
				args[0] = name;
				args[1] = AssemblyBuilderAccess.Run;

				TypeBuilder typeBuilder = ((AssemblyBuilder)methodInfo.Invoke(AppDomain.CurrentDomain, args)).DefineDynamicModule("?").DefineType("?", TypeAttributes.NotPublic);
				// The method must be defined before CreateType. Members added after CreateType
				// would not be part of the created type.
				bbjxo(typeBuilder);
				Type type = typeBuilder.CreateType();

				object[] invokeArgs = new object[1];
				invokeArgs[0] = stream;
				return (string)type.InvokeMember("?", BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Static, null, null, invokeArgs);
			}
		}
	}
}
