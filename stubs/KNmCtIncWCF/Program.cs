// Stand-in for the payroll app server: hosts IKNmCtIncWCF on net.tcp://localhost:PORT/IKNmCtIncWCF
// under Mono until its standard input closes.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using KNmCtIncBD.ServiceReference;

namespace KNmCtIncWCF
{
    static class Program
    {
        static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(KNmCtIncService));
            var endpoint = host.AddServiceEndpoint(typeof(IKNmCtIncWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + args[0] + "/IKNmCtIncWCF");
            foreach (var operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
            }
            host.Description.Behaviors.Add(new FaultBehavior());
            host.Open();
            Console.WriteLine("KNmCtIncWCF listening on " + endpoint.Address);
            Console.In.ReadToEnd();
            host.Close();
        }
    }

    // Mono's message formatter drops each operation's known types: give object[] back to every serializer.
    class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        public KnownTypesBehavior(OperationDescription operation) : base(operation) { }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }));
        }
    }

    // Mono's fault replies carry no RelatesTo header: build the fault here and relate it to the request.
    class FaultBehavior : IServiceBehavior, IErrorHandler
    {
        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                dispatcher.ErrorHandlers.Add(this);
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }

        public bool HandleError(Exception error) { return true; }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            fault = Message.CreateMessage(version, MessageFault.CreateFault(new FaultCode("Receiver"), error.Message), null);
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
