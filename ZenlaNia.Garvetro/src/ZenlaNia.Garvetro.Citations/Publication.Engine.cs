namespace ZenlaNia.Garvetro.Citations
{
    public abstract partial class Publication
    {
        protected Publication(GarvetroEngine engine)
        {
            Engine = engine;
        }

        /// <summary>
        /// Set only by the constructor. The private setter keeps code outside this class from
        /// replacing it.
        /// </summary>
        public GarvetroEngine Engine { get; private set; }
    }
}
