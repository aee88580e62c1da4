/*
 * Steps through the parameter collection's ArrayList by index, starting before the first item at
 * -1; MoveNext advances and reports whether the index is still inside the list, and Reset goes
 * back to -1.
 */
#region using directives
using System;
using System.Collections;
#endregion

namespace FenviRia.TurboDB
{
    public sealed class TurboDBParameterEnumerator : MarshalByRefObject, IEnumerator
    {
        private ArrayList parameters;
        private int currentIdx;

        public TurboDBParameterEnumerator(ArrayList parameters)
        {
            this.parameters = parameters;
            this.currentIdx = -1;
        }

        object IEnumerator.Current
        {
            get
            {
                // Before the first MoveNext or after the last item the index is out of range, and
                // the ArrayList indexer throws ArgumentOutOfRangeException.
                return (TurboDBParameter)this.parameters[this.currentIdx];
            }
        }

        public TurboDBParameter Current
        {
            get
            {
                return (TurboDBParameter)this.parameters[this.currentIdx];
            }
        }

        bool IEnumerator.MoveNext()
        {
            this.currentIdx++;
            // Count is read on each call, so the list's current length decides where enumeration
            // ends.
            return (this.currentIdx < this.parameters.Count);
        }

        void IEnumerator.Reset()
        {
            this.currentIdx = -1;
        }
    }
}
