/*
 * Links a named property category to a snag list layout through SLLayoutID; both IDs start at 0,
 * the name starts empty and Response starts null.
 */
namespace ObveTia.Classes
{
    public class SnagListPropertyCategory
    {
        public int ID { get; set; }
        public string CategoryName { get; set; }
        public int SLLayoutID { get; set; }
        public ResponseStatus Response { get; set; }

        public SnagListPropertyCategory()
        {
            ID = 0;
            CategoryName = "";
            SLLayoutID = 0;
            Response = null;
        }
    }
}
