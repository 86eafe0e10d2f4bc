// Stand-in for AWSSDK.SimpleEmail (Amazon SES), which no registry serves: SendRawEmail writes the raw
// message to outbox/<MessageId>.eml beside the program and returns that id. RegionEndpoint comes from
// the served AWSSDK.Core.
using System;
using System.IO;
using Amazon.SimpleEmail.Model;

namespace Amazon.SimpleEmail
{
    public class AmazonSimpleEmailServiceClient
    {
        public AmazonSimpleEmailServiceClient(string awsAccessKeyId, string awsSecretAccessKey, RegionEndpoint region) { }

        public SendRawEmailResponse SendRawEmail(SendRawEmailRequest request)
        {
            string messageId = Guid.NewGuid().ToString();
            string outbox = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "outbox");
            Directory.CreateDirectory(outbox);
            File.WriteAllBytes(Path.Combine(outbox, messageId + ".eml"), request.RawMessage.Data.ToArray());
            return new SendRawEmailResponse { SendRawEmailResult = new SendRawEmailResult { MessageId = messageId } };
        }
    }
}

namespace Amazon.SimpleEmail.Model
{
    public class RawMessage
    {
        public MemoryStream Data { get; set; }
    }

    public class SendRawEmailRequest
    {
        public RawMessage RawMessage { get; set; }
    }

    public class SendRawEmailResult
    {
        public string MessageId { get; set; }
    }

    public class SendRawEmailResponse
    {
        public SendRawEmailResult SendRawEmailResult { get; set; }
    }
}
