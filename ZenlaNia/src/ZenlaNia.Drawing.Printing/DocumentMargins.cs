namespace ZenlaNia.Drawing.Printing
{
    /// <summary>
    /// The margins of a document page and the distances of header and footer from the page edge, in points.
    /// </summary>
    public class DocumentMargins
    {
        public DocumentMargins(float left, float top, float right, float bottom, float footerDistance, float headerDistance)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            FooterDistance = footerDistance;
            HeaderDistance = headerDistance;
        }

        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }
        public float FooterDistance { get; }
        public float HeaderDistance { get; }
    }
}
