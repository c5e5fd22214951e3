/*
 * Keeps a two-level tree of InfoBalanza nodes for a tree view, with servers at the root and their
 * clients as children. AddServer merges on GuidBalanza. AddClient attaches a client under the
 * server named by its GuidServidor and creates a placeholder server when none exists yet. Because
 * of that, clients may arrive before their server, and a later AddServer updates the placeholder
 * in place instead of adding a second root.
 */
using System;
using System.Collections.Generic;
using DRADEVO.Entities;
using System.Linq;
using DRADEVO.Base;

namespace DRADEVO.Model
{
    public class TreeSourceBalanzas : NotifyPropertyClass, ITreeSource
    {
        List<InfoBalanza> balanzas;

        public TreeSourceBalanzas()
        {
            balanzas = new List<InfoBalanza>();     
        }

        public void AddServer(InfoBalanza server)
        {
            // Only root nodes are searched, so a server Guid that appears only among children is
            // not matched.
            InfoBalanza balanza = GetServer(server.GuidBalanza);

            if (balanza == null)
            {
                balanzas.Add(server);     
            }
            else
            { 
                // An existing server, including a placeholder made by AddClient, is updated in
                // place.
                balanza.AssignProperties(server);
            }
        }

        public void AddClient(InfoBalanza client)
        {
            InfoBalanza balanzaServidor = GetServer(client.GuidServidor); 
            // The client Guid is searched among the children of every server.
            InfoBalanza balanzaCliente = GetClient(client.GuidBalanza);

            // A client whose Guid is already present under any server is ignored, not updated.
            if (balanzaCliente == null)
            {
                if (balanzaServidor == null)
                {
                    // The placeholder has only its Guid and NumeroServidor until AddServer fills
                    // it in.
                    balanzaServidor = new InfoBalanza();
                    balanzaServidor.GuidBalanza = client.GuidServidor;
                    balanzaServidor.NumeroServidor = client.NumeroServidor;

                    balanzas.Add(balanzaServidor);  
                }

                client.Parent = balanzaServidor;
                balanzaServidor.Children.Add(client);    
            }
        }

        #region ITreeSource Members

        public List<object> GetRootLevel()
        {
            // A new list is built on each call, so callers can change it without touching the
            // tree.
            return balanzas.Cast<object>().ToList();
        }

        public List<object> GetNextLevel(object currentNode)
        {
            InfoBalanza balanzaServidor = currentNode as InfoBalanza;
            // A node without children returns null rather than an empty list.
            if (balanzaServidor.Children != null && balanzaServidor.Children.Count > 0)
                return balanzaServidor.Children.Cast<object>().ToList(); 

            return null;
        }

        private InfoBalanza GetServer(Guid idServer)
        {
            foreach(InfoBalanza iServer in balanzas)
            {
                if (iServer.GuidBalanza == idServer)
                    return iServer;
            }

            return null;
        }

        private InfoBalanza GetClient(Guid idClient)
        {
            foreach (InfoBalanza iServer in balanzas)
            {
                if (iServer.Children.Count > 0)
                {
                    foreach (InfoBalanza iClient in iServer.Children)
                    {
                        if (iClient.GuidBalanza == idClient)
                            return iClient;
                    }
                }
            }

            return null;
        }

        #endregion
    }
}
