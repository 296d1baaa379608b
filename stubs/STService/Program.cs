// Stands in for the collaborative search web service, which cannot be had here: a small SOAP 1.1
// document/literal server on 127.0.0.1 that answers the client proxy's calls from data held in
// memory. Usage: mono STService.exe PORT [LATEST_VERSION]
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace STServiceStandIn
{
    public static class Program
    {
        const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        const string ServiceNs = "http://tempuri.org/";

        public static void Main(string[] args)
        {
            Service service = new Service(args.Length > 1 ? args[1] : null);
            HttpListener listener = Start(int.Parse(args[0]), service);
            Console.WriteLine("STService listening on 127.0.0.1:" + args[0]);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>Serves every path of the port with the service's methods.</summary>
        public static HttpListener Start(int port, Service service)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            service.DownloadUrl = "http://127.0.0.1:" + port + "/download";
            listener.Start();
            listener.BeginGetContext(OnRequest, Tuple.Create(listener, service));
            return listener;
        }

        static void OnRequest(IAsyncResult ar)
        {
            var state = (Tuple<HttpListener, Service>)ar.AsyncState;
            HttpListenerContext context;
            try {
                context = state.Item1.EndGetContext(ar);
            } catch (ObjectDisposedException) {
                return;
            } catch (HttpListenerException) {
                return;
            }
            state.Item1.BeginGetContext(OnRequest, state);
            byte[] answer;
            try {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                lock (state.Item2) {
                    answer = Dispatch(state.Item2, request);
                }
            } catch (Exception e) {
                if (e is TargetInvocationException)
                    e = e.InnerException;
                context.Response.StatusCode = 500;
                answer = Envelope(w => {
                    w.WriteStartElement("Fault", SoapNs);
                    w.WriteElementString("faultcode", "", "soap:Server");
                    w.WriteElementString("faultstring", "", e.Message);
                    w.WriteEndElement();
                });
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = answer.Length;
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Calls the method that the body element names: in and ref parameters are read from the
        /// request wrapper, the result (NameResult) and the ref and out values are written in the
        /// NameResponse wrapper, both with the serializer the client proxy uses.
        /// </summary>
        static byte[] Dispatch(Service service, XmlDocument request)
        {
            XmlNamespaceManager names = new XmlNamespaceManager(request.NameTable);
            names.AddNamespace("soap", SoapNs);
            XmlElement call = request.SelectSingleNode("/soap:Envelope/soap:Body/*", names) as XmlElement;
            MethodInfo method = call == null ? null : typeof(Service).GetMethod(call.LocalName);
            if (method == null)
                throw new InvalidOperationException("Unknown method " + (call == null ? "" : call.LocalName));
            ParameterInfo[] parameters = method.GetParameters();
            ParameterInfo[] inputs = parameters.Where(p => !p.IsOut).ToArray();
            object[] read = (object[])Serializer(method.Name, inputs).Deserialize(new XmlNodeReader(call));
            object[] values = new object[parameters.Length];
            for (int i = 0, j = 0; i < parameters.Length; i++)
                if (!parameters[i].IsOut)
                    values[i] = read[j++];
            object result = method.Invoke(service, values);

            ParameterInfo[] outputs = parameters.Where(p => p.ParameterType.IsByRef).ToArray();
            object[] written = outputs.Select(p => values[p.Position]).ToArray();
            if (method.ReturnType != typeof(void)) {
                outputs = new[] { method.ReturnParameter }.Concat(outputs).ToArray();
                written = new[] { result }.Concat(written).ToArray();
            }
            XmlSerializer serializer = Serializer(method.Name + "Response", outputs, method.Name + "Result");
            return Envelope(w => serializer.Serialize(w, written));
        }

        static XmlSerializer Serializer(string element, ParameterInfo[] parameters, string resultName = null)
        {
            XmlReflectionMember[] members = parameters.Select(p => new XmlReflectionMember {
                MemberName = p.Position < 0 ? resultName : p.Name,
                MemberType = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType,
                XmlAttributes = new XmlAttributes(p)
            }).ToArray();
            XmlMembersMapping mapping = new XmlReflectionImporter().ImportMembersMapping(element, ServiceNs, members, true);
            return XmlSerializer.FromMappings(new XmlMapping[] { mapping })[0];
        }

        static byte[] Envelope(Action<XmlWriter> body)
        {
            MemoryStream stream = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) })) {
                w.WriteStartElement("soap", "Envelope", SoapNs);
                w.WriteStartElement("Body", SoapNs);
                body(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return stream.ToArray();
        }
    }
}
