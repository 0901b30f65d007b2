/*
 * Converts correspondence types in both directions between the enum and the text stored in the
 * Type column. Matching is exact and case-sensitive: only Note, Phone, Email, Document, Flagged
 * Note (with a space), Fax and Sms are recognised, and any other string, including null or empty,
 * becomes Note. The reverse mapping also falls back to Note for any enum value it does not list,
 * so the two methods round-trip for these seven types.
 */
using ObveTia.Classes;

namespace SeldeMex.Relations
{
    public static class CorrespondenceTypeHelper
    {
        public static EnumCorrespondenceType GetCorrespondenceType(string type)
        {
            EnumCorrespondenceType correspondenceType = EnumCorrespondenceType.Note;

            switch (type)
            {
                case "Note": correspondenceType = EnumCorrespondenceType.Note;
                    break;
                case "Phone": correspondenceType = EnumCorrespondenceType.Phone;
                    break;
                case "Email": correspondenceType = EnumCorrespondenceType.Email;
                    break;
                case "Document": correspondenceType = EnumCorrespondenceType.Document;
                    break;
                case "Flagged Note": correspondenceType = EnumCorrespondenceType.FlaggedNote;
                    break;
                case "Fax": correspondenceType = EnumCorrespondenceType.Fax;
                    break;
                case "Sms": correspondenceType = EnumCorrespondenceType.SMS;
                    break;
            }

            return correspondenceType;
        }

        public static string GetCorrespondenceTypeString(EnumCorrespondenceType correspondenceType)
        {
            // Note is the starting value, so EnumCorrespondenceType.Note needs no case of its own
            // below.
            string type = "Note";

            switch (correspondenceType)
            {
                case EnumCorrespondenceType.Phone: type = "Phone";
                    break;
                case EnumCorrespondenceType.Email: type = "Email";
                    break;
                case EnumCorrespondenceType.Document: type = "Document";
                    break;
                case EnumCorrespondenceType.FlaggedNote: type = "Flagged Note";
                    break;
                case EnumCorrespondenceType.Fax: type = "Fax";
                    break;
                case EnumCorrespondenceType.SMS: type = "Sms";
                    break;
            }

            return type;
        }
    }
}
