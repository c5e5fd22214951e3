/*
 * Carries one page's position in a paged replication transfer over WCF: its page number, the total
 * number of pages and how many records each page holds.
 */
using System.Runtime.Serialization;

namespace DRADEVO.Replicacion
{
    [DataContract]
    public class SyncPage
    {
        public SyncPage(int pageNumber, int pagesCount, int recordsPerPage)
        {
            PageNumber = pageNumber;
            PagesCount = pagesCount;
            RecordsPerPage = recordsPerPage;
        }

        [DataMember]
        public int PageNumber { get; set; }

        [DataMember]
        public int PagesCount { get; set; }

        [DataMember]
        public int RecordsPerPage { get; set; }
    }
}
