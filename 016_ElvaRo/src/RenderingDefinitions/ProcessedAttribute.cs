/*
 * Custom attribute that stores an integer process key from its constructor, plus a use count
 * starting at one.
 */
using System;

namespace ElvaRo.RenderingDefinitions
{
    internal class ProcessedAttribute : System.Attribute
    {
        public int ProcessKey;
        public int UseCount = 1;
        public ProcessedAttribute(int ProcessKeyParam) { ProcessKey = ProcessKeyParam; }
    }

}
