/*
 * Carries one damage photo with an ID, a damage GUID held as a string, a file name and raw image
 * bytes; ImageData starts null rather than as an empty array.
 */
namespace ObveTia.Classes
{
    public class ServerDamagePhoto
    {
        public int DamagePhotoID { get; set; }
        public string DamageGUID { get; set; }
        public string FileName { get; set; }
        public byte[] ImageData { get; set; }
        public ResponseStatus Response { get; set; }

        public ServerDamagePhoto()
        {
            DamagePhotoID = 0;
            DamageGUID = "";
            FileName = "";
            ImageData = null;
            Response = null;
        }
    }
}
