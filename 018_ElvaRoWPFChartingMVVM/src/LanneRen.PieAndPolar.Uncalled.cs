// Out of the build: a first-commit using directive of LanneRen.15.cs, kept verbatim. It aliases tasno, which no
// part declares; LanneRen.15.cs uses no DirtyFlags.
using DirtyFlags = tasno;
