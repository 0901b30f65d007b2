/*
 * Starts the Xero companion app by handing the request to a new XeroAppStartHelper.
 */
using CaldeZo.Helpers;

namespace XeroDBContext.Classes
{
    public static class XeroCompanionApp
    {
        public static void LaunchXeroCompanionApp()
        {
            XeroAppStartHelper xeroHelper = new XeroAppStartHelper();
            xeroHelper.StartXeroCompanionApp();
        }
    }
}
