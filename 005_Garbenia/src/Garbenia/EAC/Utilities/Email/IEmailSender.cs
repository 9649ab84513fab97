/*
 * Single-method contract for sending one EmailContent message.
 */
namespace Garbenia.EAC.Utilities.Email
{
    public interface IEmailSender
    {
        void Send(EmailContent content);
    }
}
