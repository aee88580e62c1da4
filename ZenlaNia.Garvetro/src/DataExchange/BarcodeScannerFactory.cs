namespace ZenlaNia.Garvetro.DataExchange
{
    /// <summary>
    /// Factory für Barcodeleser-Klassen
    /// </summary>
    public static class BarcodeScannerFactory
    {
        /// <summary>
        /// Erzeugt einen Barcodeleser vom angegebenen Typ
        /// </summary>
        /// <param name="type">Typ eines Barcodelesers</param>
        /// <returns>Barcodeleser vom entsprechenden Typ oder null</returns>
        public static IBarcodeScanner Create(BarcodeScannerType type)
        {
            // CS1504 and Opticon2001 share one implementation; a type with no implementation gives
            // null.
            switch (type)
            {
                case BarcodeScannerType.CS1504:
                case BarcodeScannerType.Opticon2001:
                    return new BarcodeScannerCS1504(type);
                case BarcodeScannerType.Scanndy:
                    return new BarcodeScannerScanndy(type);
                default:
                    return null;
            }
        }
    }
}
