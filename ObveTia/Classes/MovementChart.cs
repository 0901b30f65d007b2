/*
 * Counts move-ins and move-outs, both starting at zero, with a ResponseStatus that starts null.
 */
namespace ObveTia.Classes
{
    public class MovementChart
    {
        public MovementChart()
        {
            MoveInCount = 0;
            MoveOutCount = 0;
            Response = null;
        }

        public int MoveInCount { get; set; }
        public int MoveOutCount { get; set; }
        public ResponseStatus Response { get; set; }
    }
}
