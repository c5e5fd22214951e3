/*
 * Cash-count data access for each scale (idBalanza). It starts and finishes counts, reads a count
 * and its info by id, lists a scale's counts, and checks whether any sales are not yet
 * synchronised.
 */
using DRADEVO.Entities;
using System;
using System.Collections.Generic;

namespace DRADEVO.Base
{
    #region DataServiceArqueo

    public interface IDataServiceArqueo
    {
        Arqueo IniciarArqueo(Guid idBalanza);
        Arqueo FinalizarArqueo(Guid idBalanza);
        InfoArqueo GetInfoArqueo(Guid idArqueo);
        Arqueo GetArqueoById(Guid idArqueo);
        List<Arqueo> GetArqueos(Guid idBalanza);
        bool HayVentasSinSincronizar(Guid idBalanza);
    }

    #endregion
}
