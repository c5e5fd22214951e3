/*
 * Sets up a terminal for a region. It stores the country on the terminal, inserts the country's
 * official currency and makes it the main one, and inserts the region's taxes, making the one with
 * the highest combined rate the default. It then inserts the payment methods for the current
 * culture. DoInicializar runs these steps in that order and reports progress from 5 to 100 before
 * signalling completion with true; if any step throws, it shows the error and signals false.
 * InicializarAsync runs the same work on a thread-pool thread, so its events are raised there.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DRADEVO.Base;
using DRADEVO.Entities;
using DRADEVO.Recursos;

namespace DRADEVO.Model
{
    public class ModelInicializacionRegional : ModelInicializacionBase, IModelInicializacionRegional
    {
        public void InicializarAsync(Region region)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoInicializar), region);
        }

        /// <summary>
        /// Inicializa la terminal sincronamente
        /// </summary>
        /// <param name="region"></param>
        public void Inicializar(Region region)
        {
            DoInicializar(region);
        }

        private void DoInicializar(object input)
        {
            // A null or non-Region input makes region.IdPais throw, which ends in the catch with
            // completion false.
            Region region = input as Region;

            try
            {
                SendOnProgress(5, 100);
                SetIdPaisTerminal(region.IdPais);
                SendOnProgress(10, 100);
                // The currency id returned here is what SetMonedaDefecto stores, and the tax id
                // below feeds SetImupestoDefecto, so this order must be kept.
                int idMonedaOficial = InsertMonedaOficial(region.IdPais);
                SendOnProgress(40, 100);
                SetMonedaDefecto(idMonedaOficial);
                SendOnProgress(55, 100);
                int idImpuestoDefecto = InsertImpuestosRegion(region.Id);
                SendOnProgress(75, 100);
                SetImupestoDefecto(idImpuestoDefecto);
                SendOnProgress(85, 100);
                InsertMediosPago();
                SendOnProgress(100, 100);
                SendOnInicializacionCompleted(true);
            }
            catch (Exception ex)
            {
                ShowMessageError(ex);
                SendOnInicializacionCompleted(false);
            }
        }

        public int InsertMediosPago()
        {
            // Returns the id of the first cash payment method (IsMetalico), read from the list
            // after it has been passed to InsertMediosPago, or 0 when none is marked.
            int idMedioPagoMetalico = 0;
            List<MedioPago> mediosPago = GestorData.LoadMediosPago(Strings.InicialesCultura);
            ServiceInicializacion.InsertMediosPago(mediosPago);
            foreach (MedioPago medioPago in mediosPago)
            {
                if (medioPago.IsMetalico)
                {
                    idMedioPagoMetalico = medioPago.IdMedioPago;
                    break;
                }
            }

            return idMedioPagoMetalico;
        }

        public int InsertImpuestosRegion(int idRegion)
        {
            //Los impuestos de la Region
            int idImpuestoDefecto = 0;
            List<Impuesto> impuestos = GestorData.LoadImpuestosRegion(idRegion, Strings.InicialesCultura);
            // A null or empty tax list inserts nothing and returns 0.
            if (impuestos != null && impuestos.Count > 0)
            {
                ServiceInicializacion.InsertImpuestos(impuestos);

                Impuesto impuestoDefecto = null;
                foreach (Impuesto impuesto in impuestos)
                {
                    // The strict comparison keeps the earlier tax on ties; e.g. a 21% tax beats a
                    // 10% + 5.2% tax, whose sum is 15.2.
                    if (impuestoDefecto == null || GetPorcentaje(impuestoDefecto) < GetPorcentaje(impuesto))
                        impuestoDefecto = impuesto;
                }

                if (impuestoDefecto != null)
                    idImpuestoDefecto = impuestoDefecto.IdImpuesto;
            }
            return idImpuestoDefecto;
        }

        private decimal GetPorcentaje(Impuesto impuesto)
        {
            // Sums the percentages of the non-null types and gives 0 for a null tax.
            decimal p = 0.0m;
            if (impuesto != null)
            {
                if (impuesto.TipoImpuesto1 != null)
                    p += impuesto.TipoImpuesto1.Porcentaje;
                if (impuesto.TipoImpuesto2 != null)
                    p += impuesto.TipoImpuesto2.Porcentaje;
                if (impuesto.TipoImpuesto3 != null)
                    p += impuesto.TipoImpuesto3.Porcentaje;
            }

            return p;
        }

        public void SetIdPaisTerminal(long idPais)
        {
            //Actualizamos el idpais en la terminal
            Terminal terminal = ServiceSistema.GetTerminal();
            // Without a terminal record the country is not stored and no error is raised.
            if (terminal != null)
            {
                terminal.IdPais = idPais; //Regionalizamos la terminal
                ServiceSistema.UpdateTerminal(terminal);
            }
        }

        public int InsertMonedaOficial(int idPais)
        {
            // The loaded currency is dereferenced for its id, so a null result throws and fails
            // the initialization.
            Moneda monedaOficial = GestorData.LoadMonedaPais(idPais, Strings.InicialesCultura);
            List<Moneda> monedas = new List<Moneda>();
            monedas.Add(monedaOficial);
            ServiceInicializacion.InsertMonedas(monedas);
            return monedaOficial.IdMoneda;
        }

        public void SetImupestoDefecto(int idImpuestoDefecto)
        {
            // Each setter reads and updates Sistema on its own, so a missing Sistema silently
            // skips the change.
            Sistema sistema = ServiceSistema.GetSistema();
            if (sistema != null)
            {
                sistema.IdImpuestoDefecto = idImpuestoDefecto;
                ServiceSistema.UpdateSistema(sistema);
            }
        }

        public void SetMonedaDefecto(int idMonedaDefecto)
        {
            Sistema sistema = ServiceSistema.GetSistema();
            if (sistema != null)
            {
                sistema.IdMonedaPrincipal = idMonedaDefecto;
                ServiceSistema.UpdateSistema(sistema);
            }
        }
    }
}
