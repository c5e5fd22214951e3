/*
 * Builds a set of load tests, each tied to the sales model and to one of the known users. It
 * starts and pauses them together and re-raises their weight requests as its own event. Initialize
 * must run first, because Start, Stop and Dispose do nothing until isInitialized is set.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Model
{
    public class TestCargaManager : ITestCargaManager
    {
        private bool isInitialized;
        private int numeroTestsCarga;
        private IList<Usuario> usuarios;
        private IModelVenta modelVenta;

        /// <summary>
        /// The count only takes effect in Initialize; zero or a negative value creates no tests.
        /// </summary>
        public TestCargaManager(int numeroTestsCarga)
        {
            this.numeroTestsCarga = numeroTestsCarga;
        }

        public List<ITestCarga> TestsCarga { get; private set; }

        public void Initialize(IModelVenta modelVenta)
        {
            if (!CanInitialize() || isInitialized)
                return;

            this.modelVenta = modelVenta;
            // Users are read once, and AddTest needs at least one, because it takes its index
            // modulo this count.
            usuarios = modelVenta.ModelUsuario.GetAllUsuarios();

            TestsCarga = new List<ITestCarga>();
            // For example, with five tests and two users the tests get users 0, 1, 0, 1, 0.
            for (int i = 0; i < numeroTestsCarga; i++ )
            {
                AddTest();
            }

            // This is set only after the loop, because AddTest also returns early once the manager
            // is initialized.
            isInitialized = true;
        }

        private bool CanInitialize()
        {
            // Always false, so Initialize returns at once, isInitialized stays false, and Start,
            // Stop and Dispose do nothing.
            bool activo = false;
            return activo; 
        }

        public void Dispose()
        {
            if (!isInitialized)
                return;

            try
            {
                if (TestsCarga != null)
                {
                    foreach (ITestCarga test in TestsCarga)
                    {
                        // The manager unsubscribes before disposing each test, so it no longer
                        // forwards that test's requests.
                        test.OnPesoRequiered -= new System.EventHandler<EventArgs>(testCarga_OnPesoRequiered);
                        test.Dispose();
                    }
                    TestsCarga.Clear();
                    TestsCarga = null;
                }
            }
            catch
            { }
        }

        public void Start()
        {
            if (!isInitialized)
                return;

            foreach (ITestCarga test in TestsCarga)
            {
                test.Start();
            }
        }

        public void Stop()
        {
            if (!isInitialized)
                return;

            foreach (ITestCarga test in TestsCarga)
            {
                // Stop pauses the tests rather than disposing them, so they stay in the list for a
                // later Start.
                test.Pause();
            }
        }

        private void AddTest()
        {
            if (!CanInitialize() || isInitialized)
                return;

            // The modulo uses Count, so the tests cycle through every user in turn.
            Usuario usuario = usuarios[TestsCarga.Count % usuarios.Count]; 
            // Each test is hooked to the manager so any test asking for a weight raises this
            // manager's OnPesoRequiered.
            TestCarga test = new TestCarga(modelVenta, usuario, 1);
            test.OnPesoRequiered += new System.EventHandler<EventArgs>(testCarga_OnPesoRequiered);
            TestsCarga.Add(test);
        }

        private void RemoveTest()
        {
            if (TestsCarga.Count == 0)
                return;

            // The test removed is the one most recently added; with an empty list nothing happens.
            ITestCarga test = TestsCarga[TestsCarga.Count - 1];
            TestsCarga.Remove(test);
            // A new delegate on the same method and target compares equal, so this removes the
            // handler added in AddTest.
            test.OnPesoRequiered -= new System.EventHandler<EventArgs>(testCarga_OnPesoRequiered);
            test.Dispose();
        }

        private void testCarga_OnPesoRequiered(object sender, EventArgs e)
        {
            // The manager itself is passed as sender, so listeners cannot tell which test asked.
            SendOnPesoRequiered();
        }

        public event EventHandler<EventArgs> OnPesoRequiered;
        private void SendOnPesoRequiered()
        {
            if (OnPesoRequiered != null)
                OnPesoRequiered(this, new EventArgs());
        }
    }
}
