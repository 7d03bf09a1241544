// Stand-in for the maker's update web service that SensorView.SSIWebService.SsiWebService calls:
// a SOAP 1.1 server on HttpListener that answers Ping, GetSensorViewUpdateRevisions and
// GetProductRev3 from a folder of build archives, <builds>/<channel>/<build>.7z.
//
// Usage: mono ssi.exe PORT BUILDS
//
// It listens on every host name of the port, so it also answers requests sent to it as a proxy.
// Builds are compared as dotted numbers; an unknown channel or build is answered with a SOAP fault.
// A revision that is not there is named in the revisions' message, and refused by GetProductRev3.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal static class SsiServer
{
    private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

    private class FaultException : Exception
    {
        public FaultException(string message) : base(message)
        {
        }
    }

    private static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("Usage: mono ssi.exe PORT BUILDS");
            return 2;
        }

        var builds = Path.GetFullPath(args[1]);
        var listener = new HttpListener();
        listener.Prefixes.Add(string.Format("http://*:{0}/", args[0]));
        listener.Start();
        Console.WriteLine("listening on port {0}, builds in {1}", args[0], builds);

        while (true)
        {
            var context = listener.GetContext();
            try
            {
                Answer(context, builds);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    private static void Answer(HttpListenerContext context, string builds)
    {
        var request = new XmlDocument();
        request.Load(context.Request.InputStream);
        var call = request.GetElementsByTagName("Body", SoapNamespace)[0].FirstChild;
        while (call.NodeType != XmlNodeType.Element)
        {
            call = call.NextSibling;
        }

        Console.WriteLine("{0} {1}", call.LocalName, context.Request.Url);
        string result;
        try
        {
            result = Call(call, builds);
        }
        catch (FaultException fault)
        {
            context.Response.StatusCode = 500;
            Write(context.Response, w =>
            {
                w.WriteStartElement("soap", "Fault", SoapNamespace);
                w.WriteElementString("faultcode", "soap:Server");
                w.WriteElementString("faultstring", fault.Message);
                w.WriteEndElement();
            });
            return;
        }

        Write(context.Response, w =>
        {
            w.WriteStartElement(call.LocalName + "Response", call.NamespaceURI);
            w.WriteElementString(call.LocalName + "Result", call.NamespaceURI, result);
            w.WriteEndElement();
        });
    }

    private static string Call(XmlNode call, string builds)
    {
        if (call.LocalName == "Ping")
        {
            return "true";
        }

        var channel = Argument(call, "channel");
        var requested = (string)JObject.Parse(Argument(call, "request"))["requestedRevision"] ?? string.Empty;
        var channelDir = Path.Combine(builds, channel);
        if (channel.Length == 0 || channel.IndexOfAny(new[] { '/', '\\', '.' }) >= 0 || !Directory.Exists(channelDir))
        {
            throw new FaultException(string.Format("Unknown channel {0}", channel));
        }

        var available = Directory.GetFiles(channelDir, "*.7z").Select(Path.GetFileNameWithoutExtension)
            .OrderBy(Parts, Comparer<int[]>.Create(CompareParts)).ToList();
        if (available.Count == 0)
        {
            throw new FaultException(string.Format("Channel {0} has no builds", channel));
        }

        var latest = available[available.Count - 1];
        var hasRequested = available.Contains(requested);
        switch (call.LocalName)
        {
            case "GetSensorViewUpdateRevisions":
                return JsonConvert.SerializeObject(new
                {
                    message = requested.Length == 0 || hasRequested
                        ? string.Empty
                        : string.Format("Revision {0} is not available on channel {1}.", requested, channel),
                    latestCompatible = hasRequested ? requested : latest,
                    latestAvailable = latest
                });
            case "GetProductRev3":
                if (requested.Length > 0 && !hasRequested)
                {
                    throw new FaultException(string.Format("Unknown build {0} on channel {1}", requested, channel));
                }

                return Convert.ToBase64String(File.ReadAllBytes(Path.Combine(channelDir, (hasRequested ? requested : latest) + ".7z")));
            default:
                throw new FaultException(string.Format("Unknown method {0}", call.LocalName));
        }
    }

    private static string Argument(XmlNode call, string name)
    {
        foreach (XmlNode node in call.ChildNodes)
        {
            if (node.LocalName == name)
            {
                return node.InnerText;
            }
        }

        throw new FaultException(string.Format("Missing argument {0}", name));
    }

    private static int[] Parts(string build)
    {
        return build.Split('.').Select(p => { int n; return int.TryParse(p, out n) ? n : -1; }).ToArray();
    }

    private static int CompareParts(int[] a, int[] b)
    {
        for (var i = 0; i < Math.Max(a.Length, b.Length); i++)
        {
            var result = (i < a.Length ? a[i] : 0).CompareTo(i < b.Length ? b[i] : 0);
            if (result != 0)
            {
                return result;
            }
        }

        return 0;
    }

    private static void Write(HttpListenerResponse response, Action<XmlWriter> body)
    {
        var buffer = new MemoryStream();
        using (var writer = XmlWriter.Create(buffer, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
        {
            writer.WriteStartElement("soap", "Envelope", SoapNamespace);
            writer.WriteStartElement("soap", "Body", SoapNamespace);
            body(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        response.ContentType = "text/xml; charset=utf-8";
        response.ContentLength64 = buffer.Length;
        buffer.WriteTo(response.OutputStream);
    }
}
