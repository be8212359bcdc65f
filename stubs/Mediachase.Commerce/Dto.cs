// Stand-in for the EPiServer Commerce catalogue DTOs (Mediachase.Commerce.Catalog.Dto): the catalogue and
// catalogue node tables as read-only row lists taken from the catalogue data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mediachase.Commerce.Catalog.Dto
{
    public class CatalogDto
    {
        internal CatalogDto(IEnumerable<CatalogRow> rows) { Catalog = new CatalogDataTable(rows); }

        public CatalogDataTable Catalog { get; }

        /// <summary>
        /// This table is a fixed list of rows, taken once from the given rows; the library's typed
        /// DataTable also allows adding, changing and removing rows.
        /// </summary>
        public class CatalogDataTable : IEnumerable<CatalogRow>
        {
            private readonly List<CatalogRow> _rows;
            internal CatalogDataTable(IEnumerable<CatalogRow> rows) { _rows = rows.ToList(); }
            public IEnumerator<CatalogRow> GetEnumerator() => _rows.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        public class CatalogRow
        {
            private readonly bool _isActive;
            private readonly DateTime? _startDate, _endDate;

            internal CatalogRow(int catalogId, string name, bool isActive, DateTime? startDate, DateTime? endDate)
            {
                CatalogId = catalogId; Name = name; _isActive = isActive; _startDate = startDate; _endDate = endDate;
            }

            public int CatalogId { get; }
            public string Name { get; }

            /// <summary>Whether the catalogue is active and now within its start and end dates.</summary>
            public bool IsAvailable()
            {
                var now = DateTime.Now;
                return _isActive && (_startDate == null || _startDate <= now) && (_endDate == null || _endDate > now);
            }
        }
    }

    public class CatalogNodeDto
    {
        internal CatalogNodeDto(IEnumerable<CatalogNodeRow> rows) { CatalogNode = new CatalogNodeDataTable(rows); }

        public CatalogNodeDataTable CatalogNode { get; }

        public class CatalogNodeDataTable : IEnumerable<CatalogNodeRow>
        {
            private readonly List<CatalogNodeRow> _rows;
            internal CatalogNodeDataTable(IEnumerable<CatalogNodeRow> rows) { _rows = rows.ToList(); }
            public IEnumerator<CatalogNodeRow> GetEnumerator() => _rows.GetEnumerator();
            IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        }

        public class CatalogNodeRow
        {
            private readonly Func<string, bool> _isPublished;

            internal CatalogNodeRow(int catalogNodeId, string name, Func<string, bool> isPublished)
            {
                CatalogNodeId = catalogNodeId; Name = name; _isPublished = isPublished;
            }

            public int CatalogNodeId { get; }
            public string Name { get; }

            /// <summary>Whether the node has a language branch that is published now.</summary>
            public bool IsPublished(string language) => _isPublished(language);
        }
    }
}
