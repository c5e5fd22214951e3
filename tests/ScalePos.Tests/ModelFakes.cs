using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Xunit;

namespace ScalePos.Tests.Model
{
    /// <summary>
    /// A data service for the model tests: each named method answers with the given function,
    /// any other call with the return type's default.
    /// </summary>
    public class Fake<T> : RealProxy
    {
        private readonly Dictionary<string, Func<object[], object>> respuestas = new Dictionary<string, Func<object[], object>>();
        public readonly List<string> Llamadas = new List<string>();

        public Fake() : base(typeof(T)) { }

        public Fake<T> On(string metodo, Func<object[], object> respuesta)
        {
            respuestas[metodo] = respuesta;
            return this;
        }

        public T Object { get { return (T)GetTransparentProxy(); } }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            var metodo = (MethodInfo)call.MethodBase;
            Llamadas.Add(metodo.Name);
            Func<object[], object> respuesta;
            object resultado = respuestas.TryGetValue(metodo.Name, out respuesta) ? respuesta(call.Args)
                : metodo.ReturnType.IsValueType && metodo.ReturnType != typeof(void) ? Activator.CreateInstance(metodo.ReturnType) : null;
            return new ReturnMessage(resultado, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// Tests that register services in the shared Container run one at a time.
    /// </summary>
    [CollectionDefinition("Container")]
    public class ContainerCollection { }
}
