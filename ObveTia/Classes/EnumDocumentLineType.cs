namespace ObveTia.Classes
{
    /// <summary>
    /// Line kind on a document: inventory item or free remark.
    /// </summary>
    public enum EnumDocumentLineType
    {
        InventoryItem,
        Remark,

        // The document tables' names of the same kinds, sent to the apps as these numbers.
        Inventory = InventoryItem,
        Normal = InventoryItem,
        Comment = Remark
    }
}
