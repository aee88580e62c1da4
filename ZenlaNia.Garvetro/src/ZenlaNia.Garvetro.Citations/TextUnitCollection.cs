using System.Collections.Generic;
using System.Text;

namespace ZenlaNia.Garvetro.Citations
{
    /// <summary>
    /// The text units of one citation in order.
    /// </summary>
    public class TextUnitCollection : List<ITextUnit>
    {
        public TextUnitCollection() { }

        public TextUnitCollection(IEnumerable<ITextUnit> textUnits) : base(textUnits) { }

        public override string ToString()
        {
            var text = new StringBuilder();
            // Texts are joined with no separator and font styles are dropped. A null Text adds
            // nothing, but a null unit throws.
            foreach (var textUnit in this) text.Append(textUnit.Text);
            return text.ToString();
        }
    }
}
