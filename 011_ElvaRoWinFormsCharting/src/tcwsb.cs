/*
 * Attribute that tcwsc attaches to objects to mark them visited under traversal id dhwhj.
 */
using System;

    internal class tcwsb : Attribute {
        public int dhwhj;
        public int dhwhk=1;
        public tcwsb(int id) { this.dhwhj = id; }
    }
