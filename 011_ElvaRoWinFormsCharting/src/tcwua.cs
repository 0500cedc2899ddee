/*
 * gtasv groups six long fields and one object; vengq returns an instance with every field zero or
 * null, the same as default(gtasv).
 */
using System.ComponentModel;

    [EditorBrowsable(EditorBrowsableState.Never)]	
    internal struct gtasv {
        public long bgcvf;
        public long bgcvg;
        public long bgcvh;
        public long bgcvi;
        public long bgcvj;
        public long bgcvk;
        public object bgcvl;

        public static gtasv vengq() {
            gtasv result = new gtasv();  result.bgcvf = 0; result.bgcvg = 0; result.bgcvk = 0; result.bgcvh = 0; result.bgcvi = 0; result.bgcvj = 0; result.bgcvl = null; return result;
        } 
    }
