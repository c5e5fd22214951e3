/*
 * Lists SQL servers: LoadServidoresSQL fills ServidoresSQL and AreServidoresLoaded reports whether
 * that has happened.
 */
using DRADEVO.Entities;
using System.Collections.Generic;

namespace DRADEVO.Model
{
    public interface IModelServidoresSQL
    {
        IList<ServidorSQL> ServidoresSQL { get; }

        bool AreServidoresLoaded { get; }

        void LoadServidoresSQL();
    }
}
