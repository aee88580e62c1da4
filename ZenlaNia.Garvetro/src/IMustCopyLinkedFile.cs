namespace ZenlaNia.Garvetro
{
    internal interface IMustCopyLinkedFile
    {
        /// <summary>
        /// AttachmentType is the only read-only member of this contract.
        /// </summary>
        string Address { get; set; }
        string AttachmentsFolderPath { get; set; }
        AttachmentType AttachmentType { get; }
        ElectronicAddressInfo SourceAddressInfo { get; set; }
    }
}
