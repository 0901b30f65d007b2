// Stands in for CaldeZo.Helpers.XeroAppStartHelper, which launches the Xero companion desktop program (it syncs Xero
// into the mirror database). That program is not here: starting it does nothing and never throws.
namespace CaldeZo.Helpers
{
    public class XeroAppStartHelper
    {
        public void StartXeroCompanionApp()
        {
        }
    }
}
