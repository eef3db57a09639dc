/*
 * Pairs a name with a Guid. Both are set once by the constructor, and the two properties then
 * expose them read-only, with no setters.
 */
using System;

namespace GALROREN.Ink
{
    internal class StrokeParameter
    {
        private string myName;
        private Guid myGuid;

        public StrokeParameter(string name, Guid guid)
        {
            myName = name;
            myGuid = guid;
        }

        public string Name
        {
            get { return myName; }
        }

        public Guid Guid
        {
            get { return myGuid; }
        }
    }
}
