using System;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    /// <summary>
    /// Clase de utilidad para resolver los problemas de instanciacion de tipos. Cuando queremos un tipo Singleton le vasta con
    /// registrar una instancia. Cuando queremos un tipo con instanciacion normal le vasta con registrar un tipo.
    /// Utilidad aconsejable cuando nos encontramos en situaciones de inversion de control. Por ejemplo en un framework donde nos
    /// gustaria tener un tipo que implemente algun tipo de interfaz de comunicacion y tambien n una implementacion de un orquestador.
    /// Si anteriormente hubieramos registrado ambas dependencia utilizando esta clase de utilidad, podriamos crear la dependencia 
    /// en el orquestador sin ninguna preocupacion.
    /// </summary>
    public class Container
    {
        /// <summary>
        /// A contract type sits in at most one of these two dictionaries, because both Register
        /// methods check both before adding.
        /// </summary>
        readonly Dictionary<Type, Type> typeContainer;
        readonly Dictionary<Type, object> instanceContainer;        

        public Container()
        {
            typeContainer = new Dictionary<Type, Type>();
            instanceContainer = new Dictionary<Type, object>();
        }

        /// <summary>
        /// Registrar un tipo de implementacion para el tipo contrato, si este no esta ya registrado
        /// por tipo o por instancia. Cada consulta crea una nueva instancia.
        /// </summary>
        /// <typeparam name="ContractType">Tipo contrato</typeparam>
        /// <param name="implementer">Implementacion</param>
        public void RegisterType<ContractType>(Type implementer)
        {
            // Registration is first-wins. A second RegisterType or RegisterInstance for the same
            // contract is ignored, with no exception and no replacement. Call UnRegisterAll to
            // change a registration.
            if ((!typeContainer.ContainsKey(typeof(ContractType))) && (!instanceContainer.ContainsKey(typeof(ContractType))))
            {
                // Nothing here checks implementer against ContractType. A mismatch only shows up
                // as an InvalidCastException in Get.
                typeContainer.Add(typeof(ContractType), implementer);
            }
        }

        /// <summary>
        /// Registrar una instancia singleton en el contenedor.
        /// </summary>
        /// <typeparam name="ContractType">Tipo de la instancia</typeparam>
        /// <param name="instance">La instancia</param>
        public void RegisterInstance<ContractType>(object instance)
        {
            // The instance is stored as given and returned on every Get, so it behaves as a
            // singleton for this container.
            if ((!typeContainer.ContainsKey(typeof(ContractType))) && (!instanceContainer.ContainsKey(typeof(ContractType))))
            {
                instanceContainer.Add(typeof(ContractType), instance);
            }
        }

        /// <summary>
        /// Obtener una instancia del tipo contrato, empezando por la registrada por tipo y luego por instancia.
        /// Si ninguna encaja devuelve el valor por defecto.
        /// </summary>
        /// <typeparam name="ContractType">Tipo de la instancia a obtener</typeparam>
        /// <returns>Instancia si se ha registrado</returns>
        [System.Diagnostics.DebuggerStepThrough]
        public ContractType Get<ContractType>()
        {
            if (typeContainer.ContainsKey(typeof(ContractType)))
            {
                // Creates a new object on every call, so implementer needs a public parameterless
                // constructor.
                return (ContractType)Activator.CreateInstance(typeContainer[typeof(ContractType)]);             
            }
            else if (instanceContainer.ContainsKey(typeof(ContractType)))
            {
                return (ContractType)instanceContainer[typeof(ContractType)];                
            }

            // An unregistered contract gives null for reference types and the default value for
            // value types, not an exception.
            return default(ContractType);
        }
        
        public void UnRegisterAll()
        {
            this.typeContainer.Clear();
            this.instanceContainer.Clear();
        }

        /// <summary>
        /// Shared container. Containers created with new Container() keep separate registrations.
        /// </summary>
        public static readonly Container Instance = new Container();

    }
}
