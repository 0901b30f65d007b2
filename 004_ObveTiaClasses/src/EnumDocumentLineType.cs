namespace ObveTia.Classes
{
    /// <summary>
    /// Line kind on a document: inventory item or free remark.
    /// </summary>
    public enum EnumDocumentLineType
    {
        InventoryItem,
        Remark
    }
}
