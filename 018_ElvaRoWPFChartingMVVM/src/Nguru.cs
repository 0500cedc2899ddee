/*
 * Defines a family of element types, each giving its element name through amtsy and keeping its
 * values as entries in the inherited amvsl store rather than in fields. Each class derives from
 * either taskv or tasks, so the two groups share storage but not the rest of their base behaviour.
 * Most properties read by casting an amvsl entry and write by boxing the value back in under a key
 * fetched from tastd.anfys. Types that implement taskq keep their text in a taskw child at
 * amvsk[0], which their text constructors add through anaxv. Types that implement taskr expose
 * amvxt, a tasll built on demand from the element itself.
 */
using System.Collections.Concurrent;
using System.Windows.Controls;
using System.Windows;

#pragma warning disable
#pragma warning disable
/// <summary>
/// taslq holds four tasld values in amvsl and nothing else of its own, so its state lives in the
/// inherited store.
/// </summary>
internal class taslq : taskv
{
  /// <summary>
  /// amtsy is the override that names the element; here, as in almost every class below, it is a
  /// fixed lookup through tastd.anfys, so the name never depends on instance state.
  /// </summary>
  public override string amtsy => tastd.anfys(18468);

  /// <summary>
  /// Property pattern used throughout: there is no backing field, the getter casts whatever object
  /// amvsl holds under the looked-up key, and the setter boxes the value into amvsl under a
  /// looked-up key.
  /// </summary>
  public tasld amvwu
  {
    get => (tasld) amvsl[(object) tastd.anfys(18476)];
    set => amvsl[(object) tastd.anfys(18479)] = (object) value;
  }

  public tasld amvwv
  {
    get => (tasld) amvsl[(object) tastd.anfys(18474)];
    set => amvsl[(object) tastd.anfys(18517)] = (object) value;
  }

  public tasld amvww
  {
    get => (tasld) amvsl[(object) tastd.anfys(18505)];
    set => amvsl[(object) tastd.anfys(18548)] = (object) value;
  }

  public tasld amvwx
  {
    get => (tasld) amvsl[(object) tastd.anfys(18551)];
    set => amvsl[(object) tastd.anfys(18546)] = (object) value;
  }

  /// <summary>
  /// The parameterless constructor writes nothing to amvsl, so every value must be assigned through
  /// the properties before it is read.
  /// </summary>
  public taslq()
  {
  }

  /// <summary>
  /// Arguments are stored by position: first to amvwu, second to amvwv, third to amvww, fourth to
  /// amvwx; no value is checked or normalised.
  /// </summary>
  public taslq(tasld first, tasld second, tasld third, tasld fourth)
  {
    this.amvwu = first;
    this.amvwv = second;
    this.amvww = third;
    this.amvwx = fourth;
  }
}

/// <summary>
/// taslr derives from tasks rather than taskv, and adds three string entries beside the four tasld
/// ones.
/// </summary>
internal class taslr : tasks
{
  public override string amtsy => tastd.anfys(18913);

  public tasld amuts
  {
    get => (tasld) amvsl[(object) tastd.anfys(18920)];
    set => amvsl[(object) tastd.anfys(18742)] = (object) value;
  }

  public tasld amutt
  {
    get => (tasld) amvsl[(object) tastd.anfys(18748)];
    set => amvsl[(object) tastd.anfys(18747)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(18722)];
    set => amvsl[(object) tastd.anfys(18732)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(18734)];
    set => amvsl[(object) tastd.anfys(18728)] = (object) value;
  }

  public string amvwy
  {
    get => (string) amvsl[(object) tastd.anfys(18730)];
    set => amvsl[(object) tastd.anfys(18780)] = (object) value;
  }

  public string amvwz
  {
    get => (string) amvsl[(object) tastd.anfys(18758)];
    set => amvsl[(object) tastd.anfys(18788)] = (object) value;
  }

  public string amvxa
  {
    get => (string) amvsl[(object) tastd.anfys(18792)];
    set => amvsl[(object) tastd.anfys(18079)] = (object) value;
  }

  public taslr()
  {
  }

  /// <summary>
  /// Parameter order differs from storage order: x goes to amsyz, y to amsza, width to amuts,
  /// height to amutt. The three string properties stay unset. The same mapping recurs in tasmh,
  /// tasmi, tasmc, tasmk and tasml.
  /// </summary>
  public taslr(tasld x, tasld y, tasld width, tasld height)
  {
    this.amsyz = x;
    this.amsza = y;
    this.amuts = width;
    this.amutt = height;
  }
}

/// <summary>
/// tasls adds no values of its own; only its name and its taskv base set it apart.
/// </summary>
internal class tasls : taskv
{
  public override string amtsy => tastd.anfys(18062);

  public tasls()
  {
  }

  /// <summary>
  /// The text is passed unchanged to the base constructor, so whatever the base does with it
  /// applies here.
  /// </summary>
  public tasls(string text)
    : base(text)
  {
  }
}

/// <summary>
/// taslt has the same shape as tasls; the two differ only in the name amtsy returns.
/// </summary>
internal class taslt : taskv
{
  public override string amtsy => tastd.anfys(18056);

  public taslt()
  {
  }

  public taslt(string text)
    : base(text)
  {
  }
}

/// <summary>
/// taslu has the same two constructors as tasls but derives from tasks.
/// </summary>
internal class taslu : tasks
{
  public override string amtsy => tastd.anfys(18058);

  public taslu()
  {
  }

  public taslu(string text)
    : base(text)
  {
  }
}

/// <summary>
/// taslv mirrors taslu, differing only in its name lookup.
/// </summary>
internal class taslv : tasks
{
  public override string amtsy => tastd.anfys(18166);

  public taslv()
  {
  }

  public taslv(string text)
    : base(text)
  {
  }
}

/// <summary>
/// taslw implements taskr, so besides its two string entries it exposes its settings as a tasll
/// through amvxt.
/// </summary>
internal class taslw : taskv, taskr
{
  public override string amtsy => tastd.anfys(18163);

  public tasll amvxt
  {
    // Each read builds a new tasll from this element rather than caching one, so two reads return
    // distinct objects. A write does not store the tasll; it calls value.amvve with this element
    // and lets the assigned object act on it.
    get => new tasll((taskv) this);
    set => value.amvve((taskv) this);
  }

  public string amvuy
  {
    get => (string) amvsl[(object) tastd.anfys(18173)];
    set => amvsl[(object) tastd.anfys(18144)] = (object) value;
  }

  public string amuyt
  {
    get => (string) amvsl[(object) tastd.anfys(18155)];
    set => amvsl[(object) tastd.anfys(18005)] = (object) value;
  }

  public taslw()
  {
  }

  /// <summary>
  /// Unlike the plain text classes, this constructor does not pass text to a base constructor; it
  /// writes it into the amvuy entry.
  /// </summary>
  public taslw(string text) => this.amvuy = text;
}

/// <summary>
/// taslx repeats the tasks-based text pattern of taslu and taslv under its own name.
/// </summary>
internal class taslx : tasks
{
  public override string amtsy => tastd.anfys(18012);

  public taslx()
  {
  }

  public taslx(string text)
    : base(text)
  {
  }
}

/// <summary>
/// tasly is the only class here whose name can vary per instance.
/// </summary>
internal class tasly : tasks
{
  /// <summary>
  /// Set only by the constructors and never changed afterwards, so amtsy returns the same name for
  /// the object's whole life.
  /// </summary>
  private string elementName;

  public override string amtsy => this.elementName;

  /// <summary>
  /// Without an argument the name falls back to a fixed lookup, so this form behaves like the other
  /// classes.
  /// </summary>
  public tasly() => this.elementName = tastd.anfys(18009);

  /// <summary>
  /// The given name is used as is; a null or empty argument is stored and returned by amtsy without
  /// a check.
  /// </summary>
  public tasly(string name) => this.elementName = name;
}

/// <summary>
/// taslz holds four positional tasld values plus two strings and a taskz, all in amvsl.
/// </summary>
internal class taslz : taskv
{
  public override string amtsy => tastd.anfys(17994);

  public tasld amvxc
  {
    get => (tasld) amvsl[(object) tastd.anfys(18041)];
    set => amvsl[(object) tastd.anfys(18020)] = (object) value;
  }

  public tasld amvxd
  {
    get => (tasld) amvsl[(object) tastd.anfys(18328)];
    set => amvsl[(object) tastd.anfys(18331)] = (object) value;
  }

  public tasld amvxe
  {
    get => (tasld) amvsl[(object) tastd.anfys(18310)];
    set => amvsl[(object) tastd.anfys(18305)] = (object) value;
  }

  public tasld amvxf
  {
    get => (tasld) amvsl[(object) tastd.anfys(18316)];
    set => amvsl[(object) tastd.anfys(18319)] = (object) value;
  }

  public string amvxg
  {
    get => (string) amvsl[(object) tastd.anfys(18314)];
    set => amvsl[(object) tastd.anfys(18360)] = (object) value;
  }

  public taskz amvxh
  {
    get => (taskz) amvsl[(object) tastd.anfys(18350)];
    set => amvsl[(object) tastd.anfys(18392)] = (object) value;
  }

  public string amvxi
  {
    get => (string) amvsl[(object) tastd.anfys(18378)];
    set => amvsl[(object) tastd.anfys(18431)] = (object) value;
  }

  public taslz()
  {
  }

  /// <summary>
  /// As in taslq, the arguments fill amvxc through amvxf in the order given; the string and taskz
  /// entries stay unset.
  /// </summary>
  public taslz(tasld first, tasld second, tasld third, tasld fourth)
  {
    this.amvxc = first;
    this.amvxd = second;
    this.amvxe = third;
    this.amvxf = fourth;
  }
}

/// <summary>
/// tasma has only a parameterless constructor, so all five tasld values, both strings and the taskz
/// must be set through properties.
/// </summary>
internal class tasma : taskv
{
  public override string amtsy => tastd.anfys(18412);

  public tasld amvwu
  {
    get => (tasld) amvsl[(object) tastd.anfys(18195)];
    set => amvsl[(object) tastd.anfys(18206)] = (object) value;
  }

  public tasld amvwv
  {
    get => (tasld) amvsl[(object) tastd.anfys(18201)];
    set => amvsl[(object) tastd.anfys(18180)] = (object) value;
  }

  public tasld amvxj
  {
    get => (tasld) amvsl[(object) tastd.anfys(18183)];
    set => amvsl[(object) tastd.anfys(18177)] = (object) value;
  }

  public tasld amvxk
  {
    get => (tasld) amvsl[(object) tastd.anfys(18179)];
    set => amvsl[(object) tastd.anfys(18190)] = (object) value;
  }

  public tasld amvxl
  {
    get => (tasld) amvsl[(object) tastd.anfys(18185)];
    set => amvsl[(object) tastd.anfys(18228)] = (object) value;
  }

  public string amvxg
  {
    get => (string) amvsl[(object) tastd.anfys(18231)];
    set => amvsl[(object) tastd.anfys(18213)] = (object) value;
  }

  public taskz amvxh
  {
    get => (taskz) amvsl[(object) tastd.anfys(18219)];
    set => amvsl[(object) tastd.anfys(18245)] = (object) value;
  }

  public string amvxi
  {
    get => (string) amvsl[(object) tastd.anfys(18295)];
    set => amvsl[(object) tastd.anfys(18276)] = (object) value;
  }

  public tasma()
  {
  }
}

/// <summary>
/// tasmb pairs an offset with a second tasld entry, amswn, that its value constructor derives from
/// the colour's alpha.
/// </summary>
internal class tasmb : taskv
{
  public override string amtsy => tastd.anfys(17564);

  public tasld amswn
  {
    get => (tasld) amvsl[(object) tastd.anfys(17561)];
    set => amvsl[(object) tastd.anfys(17550)] = (object) value;
  }

  public tasld amvln
  {
    get => (tasld) amvsl[(object) tastd.anfys(17587)];
    set => amvsl[(object) tastd.anfys(17594)] = (object) value;
  }

  public tasmb()
  {
  }

  /// <summary>
  /// The colour itself is not kept in amvsl; it goes through amvqo.amvtl, while its alpha is copied
  /// into amswn.
  /// </summary>
  public tasmb(tasld offset, taslf color)
  {
    this.amvln = offset;
    this.amvqo.amvtl(tastd.anfys(18281), color);
    // Alpha is scaled into the 0 to 1 range by dividing by 255f: an A of 255 gives 1, 0 gives 0,
    // and 128 gives about 0.502. The float division keeps the fraction that integer division would
    // drop.
    this.amswn = (tasld) (color.amsyu.A / 255f);
  }
}

/// <summary>
/// tasmc holds a size, an optional position, a taslj data value, three strings and a taskz.
/// </summary>
internal class tasmc : taskv
{
  public override string amtsy => tastd.anfys(17569);

  public tasld amuts
  {
    get => (tasld) amvsl[(object) tastd.anfys(17577)];
    set => amvsl[(object) tastd.anfys(17623)] = (object) value;
  }

  public tasld amutt
  {
    get => (tasld) amvsl[(object) tastd.anfys(17629)];
    set => amvsl[(object) tastd.anfys(17604)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(17603)];
    set => amvsl[(object) tastd.anfys(17613)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(17615)];
    set => amvsl[(object) tastd.anfys(17609)] = (object) value;
  }

  public taslj amvxm
  {
    get => (taslj) amvsl[(object) tastd.anfys(17611)];
    set => amvsl[(object) tastd.anfys(17651)] = (object) value;
  }

  public string amvxn
  {
    get => (string) amvsl[(object) tastd.anfys(17659)];
    set => amvsl[(object) tastd.anfys(17431)] = (object) value;
  }

  public string amvxo
  {
    get => (string) amvsl[(object) tastd.anfys(17411)];
    set => amvsl[(object) tastd.anfys(17456)] = (object) value;
  }

  public string amvxp
  {
    get => (string) amvsl[(object) tastd.anfys(17445)];
    set => amvsl[(object) tastd.anfys(17489)] = (object) value;
  }

  public taskz amvxq
  {
    get => (taskz) amvsl[(object) tastd.anfys(17485)];
    set => amvsl[(object) tastd.anfys(17534)] = (object) value;
  }

  public tasmc()
  {
  }

  /// <summary>
  /// This form leaves amsyz and amsza unset, so only size and data are present in amvsl.
  /// </summary>
  public tasmc(tasld width, tasld height, taslj data)
  {
    this.amuts = width;
    this.amutt = height;
    this.amvxm = data;
  }

  /// <summary>
  /// Position, size and data are all written here; the three strings and the taskz still start
  /// unset.
  /// </summary>
  public tasmc(tasld x, tasld y, tasld width, tasld height, taslj data)
  {
    this.amsyz = x;
    this.amsza = y;
    this.amuts = width;
    this.amutt = height;
    this.amvxm = data;
  }
}

/// <summary>
/// tasmd has the same four positional slots as taslz's first four, with no extra entries.
/// </summary>
internal class tasmd : taskv
{
  public override string amtsy => tastd.anfys(17519);

  public tasld amvxc
  {
    get => (tasld) amvsl[(object) tastd.anfys(17812)];
    set => amvsl[(object) tastd.anfys(17815)] = (object) value;
  }

  public tasld amvxd
  {
    get => (tasld) amvsl[(object) tastd.anfys(17810)];
    set => amvsl[(object) tastd.anfys(17821)] = (object) value;
  }

  public tasld amvxe
  {
    get => (tasld) amvsl[(object) tastd.anfys(17816)];
    set => amvsl[(object) tastd.anfys(17819)] = (object) value;
  }

  public tasld amvxf
  {
    get => (tasld) amvsl[(object) tastd.anfys(17798)];
    set => amvsl[(object) tastd.anfys(17793)] = (object) value;
  }

  public tasmd()
  {
  }

  public tasmd(tasld first, tasld second, tasld third, tasld fourth)
  {
    this.amvxc = first;
    this.amvxd = second;
    this.amvxe = third;
    this.amvxf = fourth;
  }
}

/// <summary>
/// tasme stores a taslh and a taslc and offers only the empty constructor, so both must be assigned
/// afterwards.
/// </summary>
internal class tasme : taskv
{
  public override string amtsy => tastd.anfys(17801);

  public taslh amvxr
  {
    get => (taslh) amvsl[(object) tastd.anfys(17843)];
    set => amvsl[(object) tastd.anfys(17853)] = (object) value;
  }

  public taslc amvxs
  {
    get => (taslc) amvsl[(object) tastd.anfys(17855)];
    set => amvsl[(object) tastd.anfys(17826)] = (object) value;
  }

  public tasme()
  {
  }
}

/// <summary>
/// tasmf wraps a single tasli value.
/// </summary>
internal class tasmf : taskv
{
  public override string amtsy => tastd.anfys(17877);

  public tasli amvji
  {
    get => (tasli) amvsl[(object) tastd.anfys(17885)];
    set => amvsl[(object) tastd.anfys(17860)] = (object) value;
  }

  public tasmf()
  {
  }

  /// <summary>
  /// The value is stored straight into the amvji entry.
  /// </summary>
  public tasmf(tasli value) => this.amvji = value;
}

/// <summary>
/// tasmg has the same shape as tasmf and differs only in its name and lookup keys.
/// </summary>
internal class tasmg : taskv
{
  public override string amtsy => tastd.anfys(17859);

  public tasli amvji
  {
    get => (tasli) amvsl[(object) tastd.anfys(17908)];
    set => amvsl[(object) tastd.anfys(17907)] = (object) value;
  }

  public tasmg()
  {
  }

  public tasmg(tasli value) => this.amvji = value;
}

/// <summary>
/// tasmh carries only position and size; its four-argument constructor uses the same x, y, width,
/// height mapping as taslr.
/// </summary>
internal class tasmh : taskv
{
  public override string amtsy => tastd.anfys(17914);

  public tasld amuts
  {
    get => (tasld) amvsl[(object) tastd.anfys(17895)];
    set => amvsl[(object) tastd.anfys(17901)] = (object) value;
  }

  public tasld amutt
  {
    get => (tasld) amvsl[(object) tastd.anfys(17899)];
    set => amvsl[(object) tastd.anfys(17682)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(17689)];
    set => amvsl[(object) tastd.anfys(17691)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(17669)];
    set => amvsl[(object) tastd.anfys(17671)] = (object) value;
  }

  public tasmh()
  {
  }

  public tasmh(tasld x, tasld y, tasld width, tasld height)
  {
    this.amsyz = x;
    this.amsza = y;
    this.amuts = width;
    this.amutt = height;
  }
}

/// <summary>
/// tasmi offers three sized constructors; each adds more entries, and amvsh stays unset in all of
/// them.
/// </summary>
internal class tasmi : tasks
{
  public override string amtsy => tastd.anfys(17665);

  public tasld amuts
  {
    get => (tasld) amvsl[(object) tastd.anfys(17677)];
    set => amvsl[(object) tastd.anfys(17675)] = (object) value;
  }

  public tasld amutt
  {
    get => (tasld) amvsl[(object) tastd.anfys(17713)];
    set => amvsl[(object) tastd.anfys(17720)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(17776)];
    set => amvsl[(object) tastd.anfys(17778)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(17788)];
    set => amvsl[(object) tastd.anfys(17790)] = (object) value;
  }

  public string amvsh
  {
    get => (string) amvsl[(object) tastd.anfys(17784)];
    set => amvsl[(object) tastd.anfys(17760)] = (object) value;
  }

  public taslj amvxm
  {
    get => (taslj) amvsl[(object) tastd.anfys(17768)];
    set => amvsl[(object) tastd.anfys(17040)] = (object) value;
  }

  public string amvxn
  {
    get => (string) amvsl[(object) tastd.anfys(17048)];
    set => amvsl[(object) tastd.anfys(17076)] = (object) value;
  }

  public tasmi()
  {
  }

  /// <summary>
  /// Only size is written; amvxm and the position stay unset.
  /// </summary>
  public tasmi(tasld width, tasld height)
  {
    this.amuts = width;
    this.amutt = height;
  }

  public tasmi(tasld width, tasld height, taslj data)
  {
    this.amuts = width;
    this.amutt = height;
    this.amvxm = data;
  }

  /// <summary>
  /// Writes position, size and data; amvsh and amvxn stay unset.
  /// </summary>
  public tasmi(tasld x, tasld y, tasld width, tasld height, taslj data)
  {
    this.amsyz = x;
    this.amsza = y;
    this.amuts = width;
    this.amutt = height;
    this.amvxm = data;
  }
}

/// <summary>
/// tasmj holds just a taslj value and one string, both set through properties.
/// </summary>
internal class tasmj : tasks
{
  public override string amtsy => tastd.anfys(17056);

  public taslj amvxm
  {
    get => (taslj) amvsl[(object) tastd.anfys(17071)];
    set => amvsl[(object) tastd.anfys(17111)] = (object) value;
  }

  public string amvxn
  {
    get => (string) amvsl[(object) tastd.anfys(17119)];
    set => amvsl[(object) tastd.anfys(17099)] = (object) value;
  }

  public tasmj()
  {
  }
}

/// <summary>
/// tasmk combines position and size with taskr settings; each constructor seeds it from either a
/// tasll or a text string, optionally with a position.
/// </summary>
internal class tasmk : taskv, taskr
{
  public override string amtsy => tastd.anfys(17127);

  public tasld amuts
  {
    get => (tasld) amvsl[(object) tastd.anfys(17123)];
    set => amvsl[(object) tastd.anfys(17129)] = (object) value;
  }

  public tasld amutt
  {
    get => (tasld) amvsl[(object) tastd.anfys(16919)];
    set => amvsl[(object) tastd.anfys(16926)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(16901)];
    set => amvsl[(object) tastd.anfys(16903)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(16897)];
    set => amvsl[(object) tastd.anfys(16899)] = (object) value;
  }

  public tasll amvxt
  {
    get => new tasll((taskv) this);
    set => value.amvve((taskv) this);
  }

  public string amvuy
  {
    get => (string) amvsl[(object) tastd.anfys(16909)];
    set => amvsl[(object) tastd.anfys(16944)] = (object) value;
  }

  public tasmk()
  {
  }

  public tasmk(tasll settings) => this.amvxt = settings;

  public tasmk(string text) => this.amvuy = text;

  /// <summary>
  /// The settings are applied before x and y are written, so any amsyz or amsza that value.amvve
  /// sets is replaced by the given coordinates.
  /// </summary>
  public tasmk(tasld x, tasld y, tasll settings)
  {
    this.amvxt = settings;
    this.amsyz = x;
    this.amsza = y;
  }

  /// <summary>
  /// The text goes into the amvuy entry rather than a child node, and the size entries stay unset.
  /// </summary>
  public tasmk(tasld x, tasld y, string text)
  {
    this.amvuy = text;
    this.amsyz = x;
    this.amsza = y;
  }
}

/// <summary>
/// tasml is tasmk plus one string entry, amvxn, with the same constructor set in a different order.
/// </summary>
internal class tasml : taskv, taskr
{
  public override string amtsy => tastd.anfys(16955);

  public tasld amuts
  {
    get => (tasld) amvsl[(object) tastd.anfys(17297)];
    set => amvsl[(object) tastd.anfys(17311)] = (object) value;
  }

  public tasld amutt
  {
    get => (tasld) amvsl[(object) tastd.anfys(17285)];
    set => amvsl[(object) tastd.anfys(17292)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(17291)];
    set => amvsl[(object) tastd.anfys(17333)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(17335)];
    set => amvsl[(object) tastd.anfys(17329)] = (object) value;
  }

  public string amvxn
  {
    get => (string) amvsl[(object) tastd.anfys(17331)];
    set => amvsl[(object) tastd.anfys(17327)] = (object) value;
  }

  public tasll amvxt
  {
    get => new tasll((taskv) this);
    set => value.amvve((taskv) this);
  }

  public string amvuy
  {
    get => (string) amvsl[(object) tastd.anfys(17371)];
    set => amvsl[(object) tastd.anfys(17358)] = (object) value;
  }

  public tasml()
  {
  }

  public tasml(tasll settings) => this.amvxt = settings;

  /// <summary>
  /// As in tasmk, the settings run first, so x and y take precedence over any position they write.
  /// </summary>
  public tasml(tasld x, tasld y, tasll settings)
  {
    this.amvxt = settings;
    this.amsyz = x;
    this.amsza = y;
  }

  public tasml(string text) => this.amvuy = text;

  public tasml(tasld x, tasld y, string text)
  {
    this.amvuy = text;
    this.amsyz = x;
    this.amsza = y;
  }
}

/// <summary>
/// tasmm has the same members as tasml but only the empty constructor, so everything is set through
/// properties.
/// </summary>
internal class tasmm : taskv
{
  public override string amtsy => tastd.anfys(17393);

  public tasld amuts
  {
    get => (tasld) amvsl[(object) tastd.anfys(17156)];
    set => amvsl[(object) tastd.anfys(17238)] = (object) value;
  }

  public tasld amutt
  {
    get => (tasld) amvsl[(object) tastd.anfys(17244)];
    set => amvsl[(object) tastd.anfys(17243)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(17262)];
    set => amvsl[(object) tastd.anfys(16113)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(16115)];
    set => amvsl[(object) tastd.anfys(16125)] = (object) value;
  }

  public string amvxn
  {
    get => (string) amvsl[(object) tastd.anfys(16127)];
    set => amvsl[(object) tastd.anfys(16107)] = (object) value;
  }

  public tasll amvxt
  {
    get => new tasll((taskv) this);
    set => value.amvve((taskv) this);
  }

  public string amvuy
  {
    get => (string) amvsl[(object) tastd.anfys(15935)];
    set => amvsl[(object) tastd.anfys(16322)] = (object) value;
  }

  public tasmm()
  {
  }
}

/// <summary>
/// tasmn implements taskq by keeping its text in a child node instead of an amvsl entry.
/// </summary>
internal class tasmn : tasks, taskq
{
  public override string amtsy => tastd.anfys(16223);

  public string amuyk
  {
    // Reads and writes go to amvsk[0] cast to taskw; if some other kind of node sits first, the
    // cast throws InvalidCastException.
    get => ((taskw) amvsk[0]).amuyk;
    set => ((taskw) amvsk[0]).amuyk = value;
  }

  public tasmn()
  {
    // The empty constructor still adds a taskw, with empty text, so amvsk[0] exists before amuyk
    // is first used.
    taskw textNode = new taskw("");
    this.anaxv(textNode);
  }

  public tasmn(string text)
  {
    taskw textNode = new taskw(text);
    this.anaxv(textNode);
  }
}

/// <summary>
/// tasmo follows the same text-child pattern as tasmn and differs only in its name.
/// </summary>
internal class tasmo : tasks, taskq
{
  public override string amtsy => tastd.anfys(17804);

  public string amuyk
  {
    get => ((taskw) amvsk[0]).amuyk;
    set => ((taskw) amvsk[0]).amuyk = value;
  }

  public tasmo()
  {
    taskw textNode = new taskw("");
    this.anaxv(textNode);
  }

  public tasmo(string text)
  {
    taskw textNode = new taskw(text);
    this.anaxv(textNode);
  }
}

/// <summary>
/// tasmp pairs positional and other attribute entries with text held in a taskw child.
/// </summary>
internal class tasmp : taskv, taskq
{
  public override string amtsy => tastd.anfys(17846);

  public tasld amvxu
  {
    get => (tasld) amvsl[(object) tastd.anfys(16516)];
    set => amvsl[(object) tastd.anfys(16552)] = (object) value;
  }

  public tasld amvxv
  {
    get => (tasld) amvsl[(object) tastd.anfys(16597)];
    set => amvsl[(object) tastd.anfys(16638)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(16413)];
    set => amvsl[(object) tastd.anfys(16415)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(16409)];
    set => amvsl[(object) tastd.anfys(16417)] = (object) value;
  }

  public taslj amvkw
  {
    get => (taslj) amvsl[(object) tastd.anfys(16886)];
    set => amvsl[(object) tastd.anfys(16893)] = (object) value;
  }

  public tasld amvxw
  {
    get => (tasld) amvsl[(object) tastd.anfys(16868)];
    set => amvsl[(object) tastd.anfys(16879)] = (object) value;
  }

  public string amvxx
  {
    get => (string) amvsl[(object) tastd.anfys(16658)];
    set => amvsl[(object) tastd.anfys(16647)] = (object) value;
  }

  public string amuyk
  {
    get => ((taskw) amvsk[0]).amuyk;
    set => ((taskw) amvsk[0]).amuyk = value;
  }

  public tasmp()
  {
  }

  /// <summary>
  /// Adding the taskw child here is what gives amuyk a node at amvsk[0] to read.
  /// </summary>
  public tasmp(string text)
  {
    taskw textNode = new taskw(text);
    this.anaxv(textNode);
  }

  /// <summary>
  /// The float coordinates pass through tasld's conversion from float before being stored in amsyz
  /// and amsza.
  /// </summary>
  public tasmp(string text, float x, float y)
  {
    taskw textNode = new taskw(text);
    this.anaxv(textNode);
    this.amsyz = (tasld) x;
    this.amsza = (tasld) y;
  }
}

/// <summary>
/// tasmq has the same layout and constructors as tasmp under its own name and keys.
/// </summary>
internal class tasmq : taskv, taskq
{
  public override string amtsy => tastd.anfys(16692);

  public tasld amvxu
  {
    get => (tasld) amvsl[(object) tastd.anfys(16690)];
    set => amvsl[(object) tastd.anfys(16701)] = (object) value;
  }

  public tasld amvxv
  {
    get => (tasld) amvsl[(object) tastd.anfys(16696)];
    set => amvsl[(object) tastd.anfys(16699)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(16678)];
    set => amvsl[(object) tastd.anfys(16672)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(16674)];
    set => amvsl[(object) tastd.anfys(16684)] = (object) value;
  }

  public taslj amvkw
  {
    get => (taslj) amvsl[(object) tastd.anfys(16686)];
    set => amvsl[(object) tastd.anfys(16725)] = (object) value;
  }

  public tasld amvxw
  {
    get => (tasld) amvsl[(object) tastd.anfys(16732)];
    set => amvsl[(object) tastd.anfys(16711)] = (object) value;
  }

  public string amvxx
  {
    get => (string) amvsl[(object) tastd.anfys(16714)];
    set => amvsl[(object) tastd.anfys(16767)] = (object) value;
  }

  public string amuyk
  {
    get => ((taskw) amvsk[0]).amuyk;
    set => ((taskw) amvsk[0]).amuyk = value;
  }

  public tasmq()
  {
  }

  public tasmq(string text)
  {
    taskw textNode = new taskw(text);
    this.anaxv(textNode);
  }

  public tasmq(string text, float x, float y)
  {
    taskw textNode = new taskw(text);
    this.anaxv(textNode);
    this.amsyz = (tasld) x;
    this.amsza = (tasld) y;
  }
}

/// <summary>
/// tasmr carries tasmp's attribute entries and also implements taskr through amvxt and amvuy.
/// </summary>
internal class tasmr : taskv, taskr
{
  public override string amtsy => tastd.anfys(16748);

  public tasld amvxu
  {
    get => (tasld) amvsl[(object) tastd.anfys(16745)];
    set => amvsl[(object) tastd.anfys(16020)] = (object) value;
  }

  public tasld amvxv
  {
    get => (tasld) amvsl[(object) tastd.anfys(16023)];
    set => amvsl[(object) tastd.anfys(16018)] = (object) value;
  }

  public tasld amsyz
  {
    get => (tasld) amvsl[(object) tastd.anfys(16029)];
    set => amvsl[(object) tastd.anfys(16031)] = (object) value;
  }

  public tasld amsza
  {
    get => (tasld) amvsl[(object) tastd.anfys(16025)];
    set => amvsl[(object) tastd.anfys(16027)] = (object) value;
  }

  public taslj amvkw
  {
    get => (taslj) amvsl[(object) tastd.anfys(16005)];
    set => amvsl[(object) tastd.anfys(16012)] = (object) value;
  }

  public tasld amvxw
  {
    get => (tasld) amvsl[(object) tastd.anfys(16011)];
    set => amvsl[(object) tastd.anfys(16062)] = (object) value;
  }

  public string amvxx
  {
    get => (string) amvsl[(object) tastd.anfys(16033)];
    set => amvsl[(object) tastd.anfys(16086)] = (object) value;
  }

  public string amuyk
  {
    get => ((taskw) amvsk[0]).amuyk;
    set => ((taskw) amvsk[0]).amuyk = value;
  }

  public tasll amvxt
  {
    get => new tasll((taskv) this);
    set => value.amvve((taskv) this);
  }

  public string amvuy
  {
    get => (string) amvsl[(object) tastd.anfys(16091)];
    set => amvsl[(object) tastd.anfys(16078)] = (object) value;
  }

  public tasmr()
  {
  }

  /// <summary>
  /// The text goes into the amvuy entry; no child node is added.
  /// </summary>
  public tasmr(string text)
  {
    this.amvuy = text;
  }

  /// <summary>
  /// The coordinates are converted from float to tasld after the text is stored; no child node is
  /// created.
  /// </summary>
  public tasmr(string text, float x, float y)
  {
    this.amvuy = text;
    this.amsyz = (tasld) x;
    this.amsza = (tasld) y;
  }
}
