using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Hands each operation's ServiceKnownType list to its serializer. Mono's formatter drops that
    /// list for synchronous operations, so an object parameter holding object[] could not be sent.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        readonly OperationDescription operation;

        public KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
        }

        public static void AddTo(ContractDescription contract)
        {
            foreach (var operation in contract.Operations)
                operation.Behaviors.Add(new KnownTypesBehavior(operation));
        }
    }
}
