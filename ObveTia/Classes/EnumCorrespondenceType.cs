namespace ObveTia.Classes
{
    /// <summary>
    /// Explicit numeric codes; keep existing values stable.
    /// </summary>
    public enum EnumCorrespondenceType
    {
        Note = 0,
        Phone = 1,
        Email = 2,
        Document = 3,
        FlaggedNote = 4,
        Fax = 5,
        SMS = 6,

        // ProspectConverter's names: a flagged support note, and a record of no type (no file).
        InternalSupport = FlaggedNote,
        Blank = -1
    }
}
