/*
 * Contract for security profiles: text-filtered lists, lookup by Guid or by password, a
 * password-uniqueness check given a profile id, insert, update, delete, and whether security is
 * configured.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;

namespace DRADEVO.Base
{
    public interface IDataServiceSeguridad
    {
		IList<PerfilSeguridad> GetPerfilesSeguridad(string filtro);

		PerfilSeguridad GetPerfilSeguridad(Guid idPerfilSeguridad);

		PerfilSeguridad GetPerfilSeguridadByPassword(string password);

		bool ComprobarPasswordUnico(string password, Guid idPerfilSeguridad);

		void InsertPerfilSeguridad(PerfilSeguridad perfil);

		void UpdatePerfilSeguridad(PerfilSeguridad perfil);

		void DeletePerfilSeguridad(PerfilSeguridad perfil);

        bool IsSeguridadConfigurada();
	}
}
