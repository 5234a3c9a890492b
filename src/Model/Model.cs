/*
 * Plain data: the account's user id and a device message's text.
 */
namespace SyncfusionWinForms.Model
{
    public class Account
    {
        public string userId;
    }

    public class MessageObject
    {
        public string content;
    }
}
