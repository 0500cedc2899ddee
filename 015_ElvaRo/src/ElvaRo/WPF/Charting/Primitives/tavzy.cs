/*
 * Exposes typed accessors over a keyed store inherited from its base. Most properties cast values
 * read from base.rbhdp and write values back into that store, using keys produced by tawgm.rbqwg.
 * One property instead forwards to the first entry of base.rbhdo, and another wraps the instance
 * in a new tavys on every read. The constructors can seed rbhgc and the rbejo/rbejp pair.
 */
using ElvaRo.WPF.Charting.Axes;
using System.Windows;
namespace ElvaRo.WPF.Charting.Primitives
{
    internal class tavzy : tavyc, tavxy
    {
        public override string rbfea => tawgm.rbqwg(25765);

        public tavyk rbhiy
        {
            get
            {
                return (tavyk)base.rbhdp[tawgm.rbqwg(25762)];
            }
            set
            {
                base.rbhdp[tawgm.rbqwg(25773)] = value;
            }
        }

        public tavyk rbhiz
        {
            get
            {
                return (tavyk)base.rbhdp[tawgm.rbqwg(25768)];
            }
            set
            {
                base.rbhdp[tawgm.rbqwg(25771)] = value;
            }
        }

        public tavyk rbejo
        {
            get
            {
                return (tavyk)base.rbhdp[tawgm.rbqwg(25686)];
            }
            set
            {
                base.rbhdp[tawgm.rbqwg(25680)] = value;
            }
        }

        public tavyk rbejp
        {
            get
            {
                return (tavyk)base.rbhdp[tawgm.rbqwg(25682)];
            }
            set
            {
                base.rbhdp[tawgm.rbqwg(25692)] = value;
            }
        }

        public tavyq rbgwc
        {
            get
            {
                return (tavyq)base.rbhdp[tawgm.rbqwg(25694)];
            }
            set
            {
                base.rbhdp[tawgm.rbqwg(25669)] = value;
            }
        }

        public tavyk rbhja
        {
            get
            {
                return (tavyk)base.rbhdp[tawgm.rbqwg(25676)];
            }
            set
            {
                base.rbhdp[tawgm.rbqwg(25719)] = value;
            }
        }

        public string rbhjb
        {
            get
            {
                return (string)base.rbhdp[tawgm.rbqwg(25722)];
            }
            set
            {
                base.rbhdp[tawgm.rbqwg(25711)] = value;
            }
        }

        /// <summary>
        /// Unlike the other properties, this reads and writes the rbgkf member of the first element
        /// of base.rbhdo, so that collection must hold a tavyd at index 0 before either accessor is
        /// used.
        /// </summary>
        public string rbgkf
        {
            get
            {
                return ((tavyd)base.rbhdo[0]).rbgkf;
            }
            set
            {
                ((tavyd)base.rbhdo[0]).rbgkf = value;
            }
        }

        /// <summary>
        /// Each read builds a fresh tavys around this instance, so two reads give distinct objects.
        /// Assigning does not store the value; it passes this instance to the value's rbhgi.
        /// </summary>
        public tavys rbhix
        {
            get
            {
                return new tavys(this);
            }
            set
            {
                value.rbhgi(this);
            }
        }

        public string rbhgc
        {
            get
            {
                return (string)base.rbhdp[tawgm.rbqwg(25628)];
            }
            set
            {
                base.rbhdp[tawgm.rbqwg(25607)] = value;
            }
        }

        public tavzy()
        {
        }

        public tavzy(string text)
        {
            this.rbhgc = text;
        }

        /// <summary>
        /// The text is set first, and the two floats then reach rbejo and rbejp through explicit
        /// conversions to tavyk.
        /// </summary>
        public tavzy(string text, float firstValue, float secondValue)
        {
            this.rbhgc = text;
            this.rbejo = (tavyk)firstValue;
            this.rbejp = (tavyk)secondValue;
        }
    }
}
