using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Runtime.Serialization;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF hacia el servidor de aplicaciones de una empresa. The client endpoint is
    /// the one of the host program's configuration file whose name is the company; the user goes
    /// in the factory's credentials.
    /// </summary>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal creado por el constructor.
        /// </summary>
        public T Channel { get; private set; }

        /// <param name="pStEmpresa">Empresa: nombre del endpoint cliente en la configuración</param>
        /// <param name="pStUsuario">Usuario</param>
        public ServiceWrapper(string pStEmpresa, string pStUsuario)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(pStEmpresa);
            factory.Credentials.UserName.UserName = pStUsuario;

            KnownTypesOperationBehavior.AplicarKnownTypes(factory.Endpoint);

            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Mono's WCF leaves an operation's [ServiceKnownType] out of the serializers it builds for
    /// synchronous operations, so an object[] inside a parameter or result typed object fails to
    /// serialize. This behaviour hands the operation's own known types to each serializer.
    /// </summary>
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        OperationDescription operacion;

        public KnownTypesOperationBehavior(OperationDescription operation)
            : base(operation)
        {
            operacion = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operacion.KnownTypes).ToList());
        }

        /// <summary>
        /// Pone este comportamiento en lugar del DataContractSerializerOperationBehavior de cada
        /// operación del contrato del endpoint.
        /// </summary>
        public static void AplicarKnownTypes(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesOperationBehavior(operation));
            }
        }
    }
}
