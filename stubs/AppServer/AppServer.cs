// Stand-in for the application server behind IKGnApladWCF, which can't be had here. It is not
// that server: it keeps providers' rows in memory, runs no SQL, and only lets KGnAplad run.
// Usage: mono AppServer.exe PORT USER PASSWORD
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Xml;
using KGnApladBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKGnApladWCF
    {
        static String User, Password;
        static readonly Dictionary<String, List<Object[]>> Rows = new Dictionary<String, List<Object[]>>();
        static readonly Dictionary<String, Object> Params = new Dictionary<String, Object>();
        bool loggedIn;

        static void Main(String[] args)
        {
            User = args[1];
            Password = args[2];
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKGnApladWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + args[0] + "/IKGnApladWCF");
            endpoint.Behaviors.Add(new RelatesToInspector());
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Add(new PartsFormatter(operation));
            }
            host.Open();
            Console.WriteLine("AppServer listening on " + endpoint.Address);
            Thread.Sleep(Timeout.Infinite);
        }

        void CheckLogin()
        {
            if (!loggedIn)
            {
                throw new FaultException("No ha ingresado: llame primero a ProgramLogin");
            }
        }

        static List<Object[]> Provider(String name)
        {
            List<Object[]> rows;
            if (!Rows.TryGetValue(name, out rows))
            {
                rows = Rows[name] = new List<Object[]>();
            }
            return rows;
        }

        static int Append(String name, Object[] row)
        {
            lock (Rows)
            {
                List<Object[]> rows = Provider(name);
                rows.Add(row);
                return rows.Count;
            }
        }

        public int ProgramLogin(Object[] pDataIN, out Object[] pDataOUT, out String pStError)
        {
            loggedIn = Equals(pDataIN[0], User) && Equals(pDataIN[1], Password);
            pDataOUT = loggedIn ? new Object[] { User } : new Object[0];
            pStError = loggedIn ? "" : "Usuario o clave no valido";
            return loggedIn ? 0 : 1;
        }

        public Object AS_ApplyUpdates(String ProviderName, Object Delta, int MaxErrors, out int ErrorCount, ref Object OwnerData)
        {
            CheckLogin();
            foreach (Object row in (Object[])Delta)
            {
                Append(ProviderName, (Object[])row);
            }
            ErrorCount = 0;
            return null;
        }

        public Object AS_GetRecords(String ProviderName, int Count, out int RecsOut, int Options, String CommandText, ref Object[] Params, ref Object OwnerData)
        {
            CheckLogin();
            Object[] records;
            lock (Rows)
            {
                IEnumerable<Object[]> rows = Provider(ProviderName);
                records = (Count >= 0 ? rows.Take(Count) : rows).ToArray<Object>();
            }
            RecsOut = records.Length;
            return records;
        }

        public Object AS_DataRequest(String ProviderName, Object[] Data)
        {
            CheckLogin();
            return Data;
        }

        public Object AS_GetProviderNames()
        {
            CheckLogin();
            lock (Rows)
            {
                return String.Join(",", Rows.Where(p => p.Value.Count > 0).Select(p => p.Key).OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            CheckLogin();
            lock (Rows)
            {
                Object value;
                return Params.TryGetValue(ProviderName, out value) ? value : null;
            }
        }

        public Object AS_RowRequest(String ProviderName, Object Row, int RequestType, ref Object OwnerData)
        {
            CheckLogin();
            lock (Rows)
            {
                return Provider(ProviderName).FirstOrDefault(r => Equals(r[0], Row));
            }
        }

        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            CheckLogin();
            lock (Rows)
            {
                AppServer.Params[ProviderName] = Params;
            }
        }

        public int Generic(Object[] pDataIN, out Object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            CheckLogin();
            Append("ActualizarSalidas", new Object[] { pStCodProg });
        }

        public void BuscarPathProgramaArreglo(Object[] pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(p => (Object)(p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(Object[] pDataIN)
        {
            CheckLogin();
            return Append("GenerarRMT", pDataIN);
        }

        public void AsignaEmpresa(Object[] pDataIN)
        {
            CheckLogin();
            Append("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(Object[] pDataIN, out Object[] pDataOUT, out String pStError)
        {
            CheckLogin();
            if (String.IsNullOrEmpty(pDataIN[0] as String))
            {
                pDataOUT = new Object[0];
                pStError = "No hay sentencia que ejecutar";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }

    /// <summary>
    /// Mono's fault reply carries no RelatesTo, and the .NET client drops a reply without it:
    /// the request's MessageId is set as RelatesTo on a reply that has none.
    /// </summary>
    class RelatesToInspector : IEndpointBehavior, IDispatchMessageInspector
    {
        public Object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            return request.Headers.MessageId;
        }

        public void BeforeSendReply(ref Message reply, Object correlationState)
        {
            if (reply.Headers.RelatesTo == null)
            {
                reply.Headers.RelatesTo = (UniqueId)correlationState;
            }
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
        public void Validate(ServiceEndpoint endpoint) { }
    }

    /// <summary>
    /// Mono's formatter ignores [ServiceKnownType(typeof(object[]))]: this one reads and writes each
    /// part inside the wrapper element with object[] as a known type.
    /// </summary>
    class PartsFormatter : IOperationBehavior, IDispatchMessageFormatter
    {
        readonly OperationDescription operation;

        public PartsFormatter(OperationDescription operation)
        {
            this.operation = operation;
        }

        static DataContractSerializer Serializer(MessagePartDescription part)
        {
            return new DataContractSerializer(part.Type, part.Name, part.Namespace, new[] { typeof(Object[]) });
        }

        public void DeserializeRequest(Message message, Object[] parameters)
        {
            MessageBodyDescription body = operation.Messages[0].Body;
            XmlDictionaryReader reader = message.GetReaderAtBodyContents();
            reader.ReadStartElement(body.WrapperName, body.WrapperNamespace);
            for (int i = 0; i < body.Parts.Count; i++)
            {
                parameters[i] = Serializer(body.Parts[i]).ReadObject(reader);
            }
        }

        public Message SerializeReply(MessageVersion messageVersion, Object[] parameters, Object result)
        {
            MessageDescription reply = operation.Messages[1];
            return Message.CreateMessage(messageVersion, reply.Action, new PartsWriter(reply.Body, parameters, result));
        }

        class PartsWriter : BodyWriter
        {
            readonly MessageBodyDescription body;
            readonly Object[] parameters;
            readonly Object result;

            public PartsWriter(MessageBodyDescription body, Object[] parameters, Object result) : base(true)
            {
                this.body = body;
                this.parameters = parameters;
                this.result = result;
            }

            protected override void OnWriteBodyContents(XmlDictionaryWriter writer)
            {
                writer.WriteStartElement(body.WrapperName, body.WrapperNamespace);
                if (body.ReturnValue.Type != typeof(void))
                {
                    Serializer(body.ReturnValue).WriteObject(writer, result);
                }
                for (int i = 0; i < body.Parts.Count; i++)
                {
                    Serializer(body.Parts[i]).WriteObject(writer, parameters[i]);
                }
                writer.WriteEndElement();
            }
        }

        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            dispatchOperation.Formatter = this;
        }

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters) { }
        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation) { }
        public void Validate(OperationDescription operationDescription) { }
    }
}
