// Out of the build: a first-commit using directive of LanneRen.PieAndPolar.cs, kept verbatim. It aliases tasno, which no
// part declares; LanneRen.PieAndPolar.cs uses no DirtyFlags.
using DirtyFlags = tasno;
