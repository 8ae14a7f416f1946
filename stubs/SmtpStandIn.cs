// Stands in for a real mail server: the SMTP work is handed to the SmtpServer package, on 127.0.0.1.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SmtpServer;
using SmtpServer.Authentication;
using SmtpServer.ComponentModel;
using SmtpServer.Protocol;
using SmtpServer.Storage;

namespace NotificationLib.Stubs
{
    /// <summary>
    /// STARTTLS and AUTH for one user on securePort; mail with no AUTH and no TLS on plainPort.
    /// Keeps each message it takes as the raw text received.
    /// </summary>
    public class SmtpStandIn : MessageStore
    {
        public List<string> Messages { get; private set; }

        public SmtpStandIn(int securePort, int plainPort, string username, string password)
        {
            Messages = new List<string>();

            ISmtpServerOptions options = new SmtpServerOptionsBuilder()
                .ServerName("127.0.0.1")
                .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, securePort)).Certificate(MakeCertificate()).AuthenticationRequired())
                .Endpoint(e => e.Endpoint(new IPEndPoint(IPAddress.Loopback, plainPort)))
                .Build();

            ServiceProvider services = new ServiceProvider();
            services.Add(this);
            services.Add(new DelegatingUserAuthenticator((user, pass) => user == username && pass == password));

            new SmtpServer.SmtpServer(options, services).StartAsync(CancellationToken.None);
        }

        public override Task<SmtpResponse> SaveAsync(ISessionContext context, IMessageTransaction transaction, ReadOnlySequence<byte> buffer, CancellationToken cancellationToken)
        {
            string message = Encoding.UTF8.GetString(buffer.ToArray());

            lock (Messages)
            {
                Messages.Add(message);
            }

            Console.WriteLine("mail:" + Environment.NewLine + message);
            return Task.FromResult(SmtpResponse.Ok);
        }

        private static X509Certificate2 MakeCertificate()
        {
            using (RSA key = RSA.Create(2048))
            {
                CertificateRequest request = new CertificateRequest("CN=127.0.0.1", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);

                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                {
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pkcs12), null);
                }
            }
        }
    }
}
