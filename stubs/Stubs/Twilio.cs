// Stand-in for Twilio's SMS service (a sign-in service that can't be reached from here): each message is
// delivered to the phone's screen as "SMS to <to>: <body>", so that a person can read the code and type it.
// Like Twilio, it refuses a number that is not "+" and the country code and number.
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Stubs;

namespace Twilio
{
    public static class TwilioClient
    {
        /// <summary>
        /// The credentials are ignored, while with Twilio wrong ones make later requests fail.
        /// </summary>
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

        public static async Task<MessageResource> CreateAsync(Types.PhoneNumber to, Types.PhoneNumber from = null, string body = null)
        {
            await Task.Yield();
            if (!Regex.IsMatch(to.ToString(), @"^\+\d{7,15}$"))
                throw new Exception("The 'To' number " + to + " is not a valid phone number.");
            Phone.Say("SMS to " + to + ": " + body);
            return new MessageResource { Body = body };
        }
    }
}
