/*
 * Holds the signed-in account; SendDeviceLogin reads its userId.
 */
using SyncfusionWinForms.Model;

namespace SyncfusionWinForms
{
    public static class Applicate
    {
        public static Account MyAccount { get; set; }
    }
}
