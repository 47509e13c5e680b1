using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Valrevex.Tests
{
    public class ServiceProtocolTests
    {
        const string Envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<string xmlns=\"http://tempuri.org/\">{0}</string>";

        [Fact]
        public void RepliesAreCutOutOfTheAsmxStringEnvelope()
        {
            // Once the closing tag is stripped, what is left must parse as the whole JSON array.
            string array = HitService.GetUntilOrEmpty(string.Format(Envelope, "[{\"AppId\":\"100000001\"}]"), ">[").Replace("</string>", "");
            Assert.Equal("100000001", JArray.Parse(array)[0]["AppId"].ToString());

            string otp = HitService.GetUntilOrEmptyOTP(string.Format(Envelope, "{\"otp_ref_id\":\"7\",\"otp_str\":\"123456\"}"), ">{").Replace("</string>", "");
            Assert.Equal("123456", JObject.Parse(otp)["otp_str"].ToString());

            // An object reply holds no array, which is how the status pages tell a message from a list.
            Assert.Equal("", HitService.GetUntilOrEmpty(string.Format(Envelope, "{\"response\":\"none\"}"), ">["));
            // An empty reply also gives an empty string rather than throwing.
            Assert.Equal("", HitService.GetUntilOrEmpty("", ">["));
        }

        [Theory]
        [InlineData("9876543210")]
        [InlineData("")]
        public void EncryptGivesTheServiceDesTextOfTheInput(string input)
        {
            byte[] cipher = Convert.FromBase64String(App.Encrypt(input));
            using (var des = DES.Create())
            {
                byte[] plain = des.CreateDecryptor(Encoding.UTF8.GetBytes("CHANGEME"), Encoding.UTF8.GetBytes("CHANGEIV")).TransformFinalBlock(cipher, 0, cipher.Length);
                // An empty field goes as one space, so the service never gets an empty cipher.
                Assert.Equal(input == "" ? " " : input, Encoding.UTF8.GetString(plain));
            }
        }
    }
}
