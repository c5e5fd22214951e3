using DRADEVO.Base;
using Xunit;

namespace ScalePos.Tests.Dradevo
{
    public class DradevoContainerTests
    {
        interface IServicio { }
        class ServicioA : IServicio { }
        class ServicioB : IServicio { }

        [Fact]
        public void FirstRegistrationOfAContractWins()
        {
            var container = new Container();
            container.RegisterType<IServicio>(typeof(ServicioA));
            container.RegisterInstance<IServicio>(new ServicioB());
            container.RegisterType<IServicio>(typeof(ServicioB));

            IServicio primero = container.Get<IServicio>();
            Assert.IsType<ServicioA>(primero);
            // A type registration builds a new object on every Get.
            Assert.NotSame(primero, container.Get<IServicio>());
        }

        [Fact]
        public void InstanceRegistrationIsASingletonAndUnknownContractsGiveNull()
        {
            var container = new Container();
            var instancia = new ServicioB();
            container.RegisterInstance<IServicio>(instancia);
            container.RegisterType<IServicio>(typeof(ServicioA));

            Assert.Same(instancia, container.Get<IServicio>());
            Assert.Null(container.Get<System.IDisposable>());

            container.UnRegisterAll();
            Assert.Null(container.Get<IServicio>());
        }
    }
}
