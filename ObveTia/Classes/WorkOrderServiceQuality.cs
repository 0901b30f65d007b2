/*
 * Holds one service-quality option: its index, its value and a resource ID for its description.
 */
namespace ObveTia.Classes
{
    public class WorkOrderServiceQuality
    {
        public int SQIndex { get; set; }
        public int SQValue { get; set; }
        public int SQDescResourceID { get; set; }
    }
}
