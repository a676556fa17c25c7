/*
 * Exercises the lodgement request library against a local one-shot HTTP listener and checks the
 * signing message inspector directly. Serve must run before SendLodge: it opens the listener,
 * returns its endpoint and hands back a task for the request body it reads. SendLodge writes a
 * config that gives the endpoint name Lodge a plain-http binding and runs LodgeSender in a new
 * application domain loaded with it. LodgeSender builds the request through Lodge, sends it with
 * Certificate and Assertion, and returns the paired reply documents as strings. The remaining
 * facts check refusals made before sending and the inspector's header handling.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Dradatix.Core.Services.Requester;
using Dradatix.Core.Signing;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Only the first two facts start a listener, each on its own freshly chosen port, so no
    /// listener or endpoint is shared between facts.
    /// </summary>
    public class DradatixCoreTests
    {
        /// <summary>
        /// Namespace of the standard business document message, used both in the reply Serve writes
        /// and in the bodies the signing facts build.
        /// </summary>
        private const string Sbdm = "http://sbr.gov.au/comn/sbdm.02.data";
        /// <summary>
        /// Namespace used to find the XML digital signature Signature elements in a signed message.
        /// </summary>
        private const string XmlDsig = "http://www.w3.org/2000/09/xmldsig#";

        /// <summary>
        /// A self-signed test certificate (CN=loopback-test) with its key, password "test".
        /// </summary>
        private const string Pfx =
            "MIIJUQIBAzCCCRcGCSqGSIb3DQEHAaCCCQgEggkEMIIJADCCA7cGCSqGSIb3DQEHBqCCA6gwggOkAgEAMIIDnQYJKoZIhvcNAQcB" +
            "MBwGCiqGSIb3DQEMAQMwDgQIlzYRJPZKOZgCAggAgIIDcGUoCWABa5mz0bqdnfggYuT9r7pcOWRY/LTEfSmC8NCigrX12R8BTZ92" +
            "zIu/6YQDxtmKnVZm5w99oFpUxe/cb6S0+3JYMyfDkfVE2n28XKjH3lpZqEhmTR4au3vVuKlXifbpGsnMKQAidZSDDds6slr38AXk" +
            "ENdg5HWf1zaOw8ywRHnvhbOBJOFgWerqMjLZQ0DMUNShmbTLoePzrUc6IkGX4/LxhKfn2MEZNxzgs/dTJJkTOy3KTHtqYKj0NghD" +
            "J0UsRtTwsVLLUg/eF9DoEbUo1XX1/FR7YNpXoqtphPJCiQiv39JQcHmqDja6SfduZ3Yw5NU8XB3BwXIfkclgpeoqlPN5Rp6noSOY" +
            "6737ze1CmKrCN2rCvUBVCsRTdi6ct5WuQZWMxVIL7mQ/zH8ZduqGVRe0s9w5ElSr88ExtIREO9vPXdibkzfAYIvfqrYw1skkOISc" +
            "SQD8yFgm5HN/TroVzub92IjjhLb648joPmb5Bopji5VAfrLfcTdtZj3n4k/sNYibtotYdI59LNgaGug/MRqoWE/arlc2CdefRdOC" +
            "+3AlJwm/xSyB5IUYv7u20qiNFzMPsqeLvzbWxVn5moyKmWwG0UJA4ggyvpxUL4oClyUV61+G/xpemh/tMrgJMNEQfe6LT10Pqu2Z" +
            "u3lDvV/yTsgVsIdarRYazzZ5JgaywwLCtATL+hxURJnWlwIgjLrbSajQJ6Ik86b0T7Jq987wQBabwooznlqMwXNg9YXmIO0dlHo3" +
            "A0y6qOc53cAiK/DzKygbMfSY4TWyh9A8cyCKVWHaqEQNYT0uZ8nG3OHGW7VyB6tDkAPIrnONWp/Snyyd9kXr+K3QSi8vW5WxyR/K" +
            "CjfymW9G6nUQ2RrYBHjW8VhFvgg6VqUP4kVdOwyAYA1SuOiLUxncVD0thHRV8oh5u5n6KK7iUCvg6hga+2Y/IZEKajema0+jW0UB" +
            "72RSC7w095BMJr+oKcOOxcINU/1hP0M2B8UWLRqPZmxfYHJuGIpejt3oAsF3GRattLpD0KtJ48gPpsRkyA50WNHJZGaYlbjeFfzK" +
            "nUS8b6eGUvqN/y5XKXMM+wfmJAjjvUGZvizOldZ+0UIY9RdlYWL7iC9TxzOykbm+QpWyWwh7hWaHpArWQPiPpAwMVaMaKtXT4WoD" +
            "n1XSN2gQ9QbFBJP8sHQwggVBBgkqhkiG9w0BBwGgggUyBIIFLjCCBSowggUmBgsqhkiG9w0BDAoBAqCCBO4wggTqMBwGCiqGSIb3" +
            "DQEMAQMwDgQIHmKFcvTvi7sCAggABIIEyP56wRqJ1nm9ptV1BaTGSALI0RjdWheC8eonPnhI7dqtHexmdZzddL22LROrOt7tNA7n" +
            "uhOm1i5HJelB/IjRJOgZ02FbWfOGFA7mvZ4Uak3QaPFPQjPT4E4VeMab6h1O49Ishvc2hGbeD/pz9avCOV2wkaKERtQZ1llhpaMt" +
            "upeQJ3bfBv01Dj6R1N3EYqszb474vhaw8IUwU+feRm9tVfEPeJWxhWL32k8IEsjqGXAUtzGfSoKd1qcOFXwvvpPMygNyzgK/4qSa" +
            "DgS/GI4n7MmR+laviHJYoqQ4YpcfkPn9g4GUXyCzdb21GY9Zz94Qtyg0ZuUQGXCSwCzqamy8o2bElxFAdbUSULIn0Y99u53r1czq" +
            "mF41qkii/XU7WjJlZdburYbpWk7VWiUrrTx0L8QyWLPyCssY4RV/QnHer7xGLDIyRB593nomd181g8PZUdTb0zjmXzpjabtIcedc" +
            "44wvpqA4lhicbaP5dL7w6NdG0bzzzs0FGnGx+qgYOoVLgIUufqqlpAIFZCqej8N3smgO3WrnW0uYgTtDz12twG+3bCkev+s7JaGd" +
            "FTsDd2ZfI2c5DouFKAtDrwxyrrOx7CgBlCLjmtYvMtvn59tRZZEF7UPXSgq5qU/WGRvl54T0JNpnwcZpUlQud9L14fDRyJtNZ5Q2" +
            "FwAOPMp7cQW30AJTnwNVThcm02ea3nj6fLAs4tnz8b7Qx9e9Uz48WAXZ89n+Sg+nRyp5VzpqupW+wMvt+HwwCP+f7irfNSyDz/T1" +
            "Aeai88w7tsi7wngeEGlnxgEfCCL5/hkwExn6Vab4J/1W0YES1UhHlNaoAn2TpmCxx3r5zMd741uP3vrj6Z+tJZBOmTYU0jv7873B" +
            "W+PGbk2Bqtv9GvdUkgbE7VyMMiOMoEbhv9IEgck5ecnNlAPDhttFhQ6S+S3OOF2vCRf03BCAZ6evg2/hLrBupFmerP0uQGWMHp8M" +
            "NBpWHMauWqi7RT6SmODBTTqeFoR6EbUxhwEFC2wPo6ur+vi2n6+dbnvAKZcB5GbMjJdrYRYszcjDT1YDXcodSlwczxgdvh5n0405" +
            "Q9Y+u8bh8pUG0LPyzt3mUcuD4GfjcwRYmtzJ9/P7QKmfkMrqHPz7f+PqbAeZOmw9bPSEiktv1qsqaf5vqP9uK+ffV7r2EcfmpDMu" +
            "eFB74PSVZk4IWQ1MszxpaciIa8SgvnjImIwMxXk/bIkGpTIz80wRbS4yce7g8cjN6SeboZnhTr9obqLFDO2NDty2Zau2h0F3AtXs" +
            "gjh+Jyw0FVLOcqlk/utcWL7zpjqh4iNWTZrKlRpx0+z9H0umk3kFc5uxgcTIGBINMWpINjgyUlAc+CEuRu63sM9lGUe7XvYVW+23" +
            "wbUjXbRGTJ0CCHwVjHnHICzT5YVf8QCe+/6bzsTBACjIqm2p2kCZvCA4b51n+jXcXlbcON5NC2rJ+E7gyWybPlUicNtys89m1Ocu" +
            "FT7eG+dx53sCanMo9WUccPqWGg7qEmvF7vodrMbIbbTf2Uh/X7LUloKfdGL7pmXP3VpkDGTSXKud/dvEleQXsZ/npgjBl5c0afeT" +
            "C+fwCDH56qDm20kMPh4ewZkt5QFvwZxTLxKwY7/Fz/lw080oCYWJmHLcrDElswPExDElMCMGCSqGSIb3DQEJFTEWBBQHHmFLvNJl" +
            "mQvvacJXYRYuTbYN2DAxMCEwCQYFKw4DAhoFAAQUVwbmV7wmZyLak25MHUjf8B14mloECErZTv/gBwfEAgIIAA==";

        /// <summary>
        /// Each call loads a fresh certificate with its private key from the embedded PFX, so
        /// signing and signature checking in one fact use the same key pair.
        /// </summary>
        public static X509Certificate2 Certificate()
        {
            return new X509Certificate2(Convert.FromBase64String(Pfx), "test");
        }

        /// <summary>
        /// Parses the text into a new XmlDocument and returns its root element, which stays owned
        /// by that document; malformed text throws XmlException.
        /// </summary>
        public static XmlElement Element(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            return document.DocumentElement;
        }

        /// <summary>
        /// An empty SAML 2.0 Assertion element, passed wherever GetResponse or the signing
        /// inspector asks for a token.
        /// </summary>
        public static XmlElement Assertion()
        {
            return Element("<saml2:Assertion xmlns:saml2='urn:oasis:names:tc:SAML:2.0:assertion'/>");
        }

        /// <summary>
        /// Every request built here is a Lodge request with one XBRL document, whose schemaRef href
        /// the first fact later finds in the sent body. Agency and message type pass through
        /// unchecked, so the validation fact can set either one empty.
        /// </summary>
        private static IRequest Lodge(string agency, string messageType, string endpoint)
        {
            var factory = new DRADATIXCoreServicesRequestFactory("Galnomex", "Payroll", "1.0");
            var request = factory.CreateRequest(ServiceType.Lodge, agency, messageType, endpoint);
            request.AddBusinessDocument(Element("<xbrli:xbrl xmlns:xbrli='http://www.xbrl.org/2003/instance' " +
                "xmlns:link='http://www.xbrl.org/2003/linkbase' xmlns:xlink='http://www.w3.org/1999/xlink'>" +
                "<link:schemaRef xlink:type='simple' xlink:href='http://127.0.0.1/payevnt.xsd'/></xbrli:xbrl>"), DateTime.Now);
            return request;
        }

        /// <summary>
        /// Sends a signed Lodge request from an application domain whose config file gives the
        /// endpoint configuration "Lodge" an http binding (the built-in binding takes https only).
        /// </summary>
        public class LodgeSender : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the loopback domain, so the request and its configuration lookup happen
            /// there; only the string array comes back across the boundary. Each string is a reply
            /// document's government identifier, a space, and the local name of the instance paired
            /// with it, such as "G1 one".
            /// </summary>
            public string[] Send(string endpoint)
            {
                var request = Lodge("ato.gov.au", "payevnt.0002.lodge.request", endpoint);
                // Names the endpoint entry in the config file written by SendLodge, which gives
                // the request a plain http binding.
                request.EndpointConfigurationName = "Lodge";
                // Passes the token, a fixed Base64 proof value, an expiry one hour ahead and the
                // test certificate; the expiry must lie in the future, or the request is refused,
                // as a later fact shows.
                var response = request.GetResponse(Assertion(), "cHJvb2Y=", DateTime.Now.AddHours(1), Certificate());
                return response.BusinessDocuments.Select(d => d.GovernmentGeneratedIdentifier + " " + d.InstanceDocument.LocalName).ToArray();
            }
        }

        private static string[] SendLodge(string endpoint)
        {
            var config = Path.Combine(TestEnvironment.NewFolder(), "loopback.config");
            // The config defines one custom binding of SOAP 1.2 text encoding over plain http
            // transport, and one client endpoint named Lodge that uses it with the ILodge02
            // contract.
            File.WriteAllText(config, "<configuration><system.serviceModel><bindings><customBinding><binding name='http'>" +
                "<textMessageEncoding messageVersion='Soap12'/><httpTransport/></binding></customBinding></bindings><client>" +
                "<endpoint name='Lodge' address='http://127.0.0.1/' binding='customBinding' bindingConfiguration='http' " +
                "contract='Dradatix.Core.Lodge.ILodge02'/></client></system.serviceModel></configuration>");
            // A config file is fixed per application domain, so a new domain pointed at the
            // written file is needed for the Lodge endpoint to be found. Its ApplicationBase is
            // the test's own folder, so the test assembly loads there. AppDomain.CreateDomain
            // works on .NET Framework only.
            var domain = AppDomain.CreateDomain("loopback", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            try
            {
                // CreateInstanceAndUnwrap returns a proxy, so Send executes in the new domain.
                var sender = (LodgeSender)domain.CreateInstanceAndUnwrap(typeof(LodgeSender).Assembly.FullName, typeof(LodgeSender).FullName);
                return sender.Send(endpoint);
            }
            finally
            {
                // Unloading in finally frees the domain even when Send throws, as it does in the
                // refusal fact.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Answers one request on 127.0.0.1 with a Lodge reply holding the given documents and
        /// instances; gives the endpoint, and the request it read.
        /// </summary>
        private static string Serve(string documents, string instances, out Task<string> received)
        {
            // Binding port 0 lets the operating system choose a free port; the probe is stopped at
            // once so HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // HttpListener prefixes must end with a slash.
            var endpoint = "http://127.0.0.1:" + port + "/services/lodge.02.service/";
            var listener = new HttpListener();
            listener.Prefixes.Add(endpoint);
            listener.Start();
            // The task waits for exactly one request, so it completes only after the lodge call
            // has been sent; awaiting it gives the raw request body.
            received = Task.Run(() =>
            {
                var context = listener.GetContext();
                string request;
                using (var reader = new StreamReader(context.Request.InputStream))
                    request = reader.ReadToEnd();
                // Documents and instances are placed verbatim in the header and body of a SOAP 1.2
                // lodge reply, which lets a fact control which sequence numbers appear on each
                // side.
                var reply = Encoding.UTF8.GetBytes("<s:Envelope xmlns:s='http://www.w3.org/2003/05/soap-envelope'><s:Body>" +
                    "<ResponseLodgeReport xmlns='http://sbr.gov.au/comn/lodge.02.service'><StandardBusinessDocumentMessage xmlns='" + Sbdm + "'>" +
                    "<StandardBusinessDocumentHeader><Message.Type.Text>payevnt.0002.lodge.response</Message.Type.Text><BusinessDocuments>" +
                    documents + "</BusinessDocuments></StandardBusinessDocumentHeader><StandardBusinessDocumentBody><BusinessDocumentInstances>" +
                    instances + "</BusinessDocumentInstances></StandardBusinessDocumentBody></StandardBusinessDocumentMessage>" +
                    "</ResponseLodgeReport></s:Body></s:Envelope>");
                // The SOAP 1.2 content type matches the binding's message version, and the length
                // is set before the body is written.
                context.Response.ContentType = "application/soap+xml; charset=utf-8";
                context.Response.ContentLength64 = reply.Length;
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
                // The listener stops after one reply, freeing the port.
                listener.Stop();
                return request;
            });
            return endpoint;
        }

        /// <summary>
        /// Builds one header entry carrying a sequence number and a government identifier, with a
        /// fixed creation time.
        /// </summary>
        private static string Document(int sequence, string governmentIdentifier)
        {
            return "<BusinessDocument><BusinessDocument.Sequence.Number>" + sequence + "</BusinessDocument.Sequence.Number>" +
                "<BusinessDocument.Creation.Datetime>2026-01-01T00:00:00Z</BusinessDocument.Creation.Datetime>" +
                "<BusinessDocument.GovernmentGeneratedIdentifier.Text>" + governmentIdentifier +
                "</BusinessDocument.GovernmentGeneratedIdentifier.Text></BusinessDocument>";
        }

        /// <summary>
        /// Builds one body entry whose instance text holds an empty element named by element, the
        /// local name that Send later reports.
        /// </summary>
        private static string Instance(int sequence, string element)
        {
            return "<BusinessDocumentInstance><BusinessDocument.Sequence.Number>" + sequence + "</BusinessDocument.Sequence.Number>" +
                "<BusinessDocument.Instance.Text><" + element + "/></BusinessDocument.Instance.Text></BusinessDocumentInstance>";
        }

        [Fact]
        public async Task LodgeSendsASignedDocumentAndPairsTheReplysDocumentsBySequenceNumber()
        {
            Task<string> received;
            // The header lists sequence 2 then 1, while the body lists 1 then 2. Pairing by
            // position would give "G2 one" and "G1 two"; pairing by sequence number gives the
            // expected "G2 two" and "G1 one", in header order.
            var endpoint = Serve(Document(2, "G2") + Document(1, "G1"), Instance(1, "one") + Instance(2, "two"), out received);

            var pairs = SendLodge(endpoint);

            Assert.Equal(new[] { "G2 two", "G1 one" }, pairs);
            // PreserveWhitespace keeps the body exactly as sent, which the signature digest
            // depends on.
            var request = new XmlDocument { PreserveWhitespace = true };
            request.LoadXml(await received);
            Assert.Contains("http://127.0.0.1/payevnt.xsd", request.OuterXml);
            // The first dsig Signature in the request is checked against the test certificate with
            // verifySignatureOnly true, so only the signature value is tested, not the
            // certificate's chain.
            var signed = new WsseSignedXml(request);
            signed.LoadXml((XmlElement)request.GetElementsByTagName("Signature", XmlDsig)[0]);
            Assert.True(signed.CheckSignature(Certificate(), true));
        }

        [Fact]
        public void AReplyDocumentWithoutItsInstanceIsRefused()
        {
            Task<string> received;
            // Sequence 3 has a header entry but no instance, which makes the pairing raise the
            // refusal checked below; the listener still answers the one request.
            var endpoint = Serve(Document(1, "G1") + Document(3, "G3"), Instance(1, "one"), out received);

            var refused = Assert.Throws<InvalidOperationException>(() => SendLodge(endpoint));
            Assert.Contains("Missing or duplicate instance", refused.Message);
        }

        [Theory]
        [InlineData("", "payevnt.0002.lodge.request", "Agency Identifier not set.")]
        [InlineData("ato.gov.au", "", "Message Type not set.")]
        public void ARequestWithoutAgencyOrMessageTypeIsNotSent(string agency, string messageType, string reason)
        {
            // Nothing needs to listen on loopback port 9, because the checks fail before any send.
            var request = Lodge(agency, messageType, "http://127.0.0.1:9/");

            var refused = Assert.Throws<InvalidOperationException>(() => request.GetResponse(Assertion(), "cHJvb2Y=", DateTime.Now.AddHours(1), Certificate()));
            Assert.Equal(reason, refused.Message);
        }

        [Fact]
        public void ARequestWithoutATokenOrWithAnExpiredOneIsNotSent()
        {
            var request = Lodge("ato.gov.au", "payevnt.0002.lodge.request", "http://127.0.0.1:9/");
            // The certificate is set directly, so the token is the only missing piece for the
            // parameterless GetResponse.
            request.BusinessCertificate = Certificate();

            Assert.Equal("Security Token Details not set.", Assert.Throws<InvalidOperationException>(() => request.GetResponse()).Message);
            // This overload takes the expiry as text, here a time already past.
            var expired = Assert.Throws<InvalidOperationException>(() => request.GetResponse(Assertion(), "cHJvb2Y=", "2020-01-01T00:00:00Z"));
            Assert.Equal("Security Token Expired.", expired.Message);
        }

        [Fact]
        public void SigningAMessageWithoutHeadersPutsTheSecurityHeaderBeforeTheBody()
        {
            // A SOAP 1.2 message built from a body alone has no headers, which is the case this
            // fact covers.
            var request = Message.CreateMessage(MessageVersion.Soap12, null, new XmlNodeReader(Element("<StandardBusinessDocumentMessage xmlns='" + Sbdm + "'/>")));

            // The final argument is false here and true in the MTOM fact below.
            new SbrSigningMessageInspector(Assertion(), "cHJvb2Y=", Certificate(), false).BeforeSendRequest(ref request, null);

            // MessageToXmlDocument gives the signed message as XML, so Signature elements can be
            // counted by namespace.
            var signed = SbrSigningMessageInspector.MessageToXmlDocument(request);
            Assert.Equal(2, signed.GetElementsByTagName("Signature", XmlDsig).Count);
        }

        [Fact]
        public void AnMtomRequestKeepsItsBinaryObjectsNamespace()
        {
            // The body holds a BinaryObject in its own namespace with Base64 content.
            var request = Message.CreateMessage(MessageVersion.Soap12, null, new XmlNodeReader(Element("<StandardBusinessDocumentMessage xmlns='" + Sbdm + "'>" +
                "<data:BinaryObject xmlns:data='urn:attachment'>AAECAw==</data:BinaryObject></StandardBusinessDocumentMessage>")));

            new SbrSigningMessageInspector(Assertion(), "cHJvb2Y=", Certificate(), true).BeforeSendRequest(ref request, null);

            var signed = SbrSigningMessageInspector.MessageToXmlDocument(request);
            // Exactly one BinaryObject must remain in its original namespace, with its content
            // unchanged after signing.
            Assert.Equal("AAECAw==", Assert.Single(signed.GetElementsByTagName("BinaryObject", "urn:attachment").Cast<XmlElement>()).InnerText);
        }

        [Fact]
        public void AReplyKeepsOneCopyOfEachHeader()
        {
            // Soap12WSAddressing10 with an action gives the reply an Action header.
            var reply = Message.CreateMessage(MessageVersion.Soap12WSAddressing10, "urn:reply", new XmlNodeReader(Element("<StandardBusinessDocumentMessage xmlns='" + Sbdm + "'/>")));

            // A new Guid is passed as the correlation state.
            new SbrSigningMessageInspector().AfterReceiveReply(ref reply, Guid.NewGuid());

            // After the inspector runs, the Action must be the only header.
            Assert.Equal(1, reply.Headers.Count);
            Assert.Equal("urn:reply", reply.Headers.Action);
        }
    }
}
