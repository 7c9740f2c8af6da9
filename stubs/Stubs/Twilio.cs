// Stand-in for Twilio's SMS service (a sign-in service that can't be reached from here): each message is
// delivered to the phone's screen as "SMS to <to>: <body>", so that a person can read the code and type it.
using Stubs;

namespace Twilio
{
    public static class TwilioClient
    {
        public static void Init(string username, string password) { }
    }
}

namespace Twilio.Types
{
    public class PhoneNumber
    {
        readonly string number;
        public PhoneNumber(string number) { this.number = number; }
        public override string ToString() => number;
    }
}

namespace Twilio.Rest.Api.V2010.Account
{
    public class MessageResource
    {
        public string Body { get; private set; }

        public static MessageResource Create(Types.PhoneNumber to, Types.PhoneNumber from = null, string body = null)
        {
            Phone.Say("SMS to " + to + ": " + body);
            return new MessageResource { Body = body };
        }
    }
}
