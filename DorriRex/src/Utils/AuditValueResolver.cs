/*
 * Turns raw audit old/new values into readable text using two catalogues. CaseCatalogue decodes a
 * few integer columns through fixed switch tables. FkCatalogue names foreign-key columns whose ids
 * are looked up in other tables. Call Prepare before Resolve: Prepare collects the integer ids per
 * foreign-key column in a batch, runs one lookup per distinct lookup table and stores the labels
 * in _fkResolved for Resolve to read. Lookups go through a LookupQueryExecutor, either supplied
 * directly or built as a raw SQL query over an NHibernate session.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NHibernate;
using NHibernate.Type;

namespace DorriRex.Utils
{
    /// <summary>
    /// Readable markers for audit OldValue/NewValue: case-encoded integers on the primary employee row
    /// and foreign-key ids resolved to their lookup descriptions in one batch.
    /// </summary>
    public sealed class AuditValueResolver
    {
        /// <summary>
        /// Seam over the lookup-name query so the rules can be tested without a live database.
        /// Returns lookupTable primary key (as text) -> label for every existing id in the requested set.
        /// Missing ids are simply absent (the raw value is left in place).
        /// </summary>
        public delegate IDictionary<string, string> LookupQueryExecutor(
            string lookupTable,
            string pkColumn,
            string labelColumn,
            IReadOnlyCollection<int> ids);

        private readonly LookupQueryExecutor _lookupExecutor;

        /// <summary>
        /// Maps field key (table|column) to a map from id text to label. Only Prepare adds or
        /// replaces entries and nothing clears them, so labels from an earlier batch remain for
        /// columns a later batch lacks. Columns sharing a lookup table point at the same inner
        /// dictionary.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, string>> _fkResolved =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.Ordinal);

        /// <summary>
        /// Columns whose integer value is decoded by a fixed case list.
        /// </summary>
        private static readonly Dictionary<string, Func<string, string>> CaseCatalogue =
            new Dictionary<string, Func<string, string>>(StringComparer.Ordinal)
            {
                { Key("_iptblEmployee", "iAboriginalTorresStrait"), ResolveAboriginalTorresStrait },
                { Key("_iptblEmployeeEmail", "iEmailType"), ResolveEmailType },
                { Key("_iptblEmployee", "iHecsSfssDebt"), ResolveHecs },
            };

        /// <summary>
        /// Foreign-key columns and the lookup table, key column and label column that describe them.
        /// </summary>
        private static readonly Dictionary<string, FkLookup> FkCatalogue =
            new Dictionary<string, FkLookup>(StringComparer.Ordinal)
            {
                { Key("_iptblEmployee", "iTitleID"), new FkLookup("_iptblTitle", "idTitle", "cTitle") },
                { Key("_iptblEmployee", "iGenderID"), new FkLookup("_iptblGender", "idGender", "cGender") },
                { Key("_iptblEmployee", "iMaritalStatusID"), new FkLookup("_iptblMaritalStatus", "idMaritalStatus", "cMaritalStatus") },
                { Key("_iptblEmployee", "iStateID"), new FkLookup("_btblState", "idState", "cStateDescription") },
                { Key("_iptblEmployee", "iPostalStateID"), new FkLookup("_btblState", "idState", "cStateDescription") },
                { Key("_iptblEmployee", "iCountryID"), new FkLookup("_rtblCountry", "idCountry", "cCountryName") },
                { Key("_iptblEmployee", "iPostalCountryID"), new FkLookup("_rtblCountry", "idCountry", "cCountryName") },
                { Key("_iptblEmployee", "iLocationID"), new FkLookup("_iptblLocations", "idLocation", "cLocation") },
                { Key("_iptblEmployee", "iPayPointID"), new FkLookup("_iptblPayPoints", "idPayPoint", "cPayPoint") },
                { Key("_iptblEmployee", "iEmploymentTypeID"), new FkLookup("_iptblEmploymentTypes", "idEmploymentType", "cEmploymentType") },
                { Key("_iptblEmployee", "iContractHoursID"), new FkLookup("_iptblContractHours", "idContractHours", "cCode") },
                { Key("_iptblEmployee", "iDefaultCostAccount"), new FkLookup("_iptblCostAccounts", "idCostAccount", "cCostCode") },
                { Key("_iptblEmployee", "iPayerGroupID"), new FkLookup("_iptblPayerGroups", "idPayer", "cCode") },
                { Key("_iptblEmployee", "iPayFrequencyID"), new FkLookup("_iptblPayFrequencies", "idPayFrequency", "cCode") },
                { Key("_iptblEmployee", "iWorkmansCompID"), new FkLookup("_iptblWorkmansComp", "idWorkmansComp", "cCode") },
            };

        /// <summary>
        /// Wraps the session in the SQL executor. A null session is captured as is, and every
        /// lookup then returns nothing instead of throwing.
        /// </summary>
        public AuditValueResolver(ISession session)
            : this(CreateSessionExecutor(session))
        {
        }

        /// <summary>
        /// The executor is stored without a null check. A null executor leaves every foreign-key
        /// value unresolved.
        /// </summary>
        public AuditValueResolver(LookupQueryExecutor lookupExecutor)
        {
            _lookupExecutor = lookupExecutor;
        }

        /// <summary>
        /// Batch-resolves every distinct FK code id in the page to its lookup name: one
        /// query per distinct lookup table, empty/invalid ids ignored.
        /// Missing ids are simply absent from the map (Resolve leaves the raw code in place).
        /// </summary>
        public void Prepare(IEnumerable<AuditValueEntry> entries)
        {
            // Null entries do nothing and keep any labels already stored.
            if (entries == null)
            {
                return;
            }

            var idsByField = new Dictionary<string, HashSet<int>>(StringComparer.Ordinal);
            foreach (var entry in entries)
            {
                // Only catalogued foreign-key columns are collected.
                var fieldKey = Key(entry.TableName, entry.FieldName);
                if (!FkCatalogue.ContainsKey(fieldKey))
                {
                    continue;
                }

                // The set is created before any value is parsed. A column whose values are all
                // non-numeric therefore still gets an empty set, and later an empty label map.
                if (!idsByField.TryGetValue(fieldKey, out var ids))
                {
                    ids = new HashSet<int>();
                    idsByField[fieldKey] = ids;
                }

                // Old and new values are both collected so they resolve from the same query. AddId
                // skips non-integer text.
                AddId(ids, entry.OldValue);
                AddId(ids, entry.NewValue);
            }

            if (idsByField.Count == 0)
            {
                return;
            }

            // One query per distinct (lookup table, pk column, label column); every column sharing
            // that signature receives the combined result.
            var groups = new Dictionary<string, LookupGroup>(StringComparer.Ordinal);
            // Columns with the same signature are merged. For example, iStateID with old 2 and new
            // 3, plus iPostalStateID with new 3, share _btblState|idState|cStateDescription, so
            // one query asks for {2, 3}.
            foreach (var kvp in idsByField)
            {
                var lookup = FkCatalogue[kvp.Key];
                if (!groups.TryGetValue(lookup.Signature, out var group))
                {
                    group = new LookupGroup(lookup);
                    groups[lookup.Signature] = group;
                }

                group.FieldKeys.Add(kvp.Key);
                group.Ids.UnionWith(kvp.Value);
            }

            foreach (var group in groups.Values)
            {
                var labelsById = ExecuteLookup(group);
                foreach (var fieldKey in group.FieldKeys)
                {
                    // Replaces any earlier map for the field. A group whose ids were all
                    // unparseable stores an empty map here, which drops that column's labels from
                    // a previous batch.
                    _fkResolved[fieldKey] = labelsById;
                }
            }
        }

        /// <summary>
        /// Maps a raw old/new value to the readable value: case-encoded integers, and resolved
        /// lookup descriptions after Prepare() has run. Unknown/empty values pass through unchanged.
        /// </summary>
        public string Resolve(string tableName, string fieldName, string rawValue)
        {
            // Null and empty values are returned untouched.
            if (string.IsNullOrEmpty(rawValue))
            {
                return rawValue;
            }

            var key = Key(tableName, fieldName);
            // Case-catalogued columns are decided here and never reach the FK lookup. A resolver
            // returning null keeps the raw text, e.g. iEmailType "7" stays "7".
            if (CaseCatalogue.TryGetValue(key, out var caseResolver))
            {
                return caseResolver(rawValue) ?? rawValue;
            }

            // The id is normalised first, so " 05" finds the label stored under "5". A null or
            // empty label counts as not found, and so does any FK column before Prepare has run.
            if (_fkResolved.TryGetValue(key, out var labelsById)
                && TryNormalizeId(rawValue, out var normalized)
                && labelsById.TryGetValue(normalized, out var label)
                && !string.IsNullOrEmpty(label))
            {
                return label;
            }

            return rawValue;
        }

        private Dictionary<string, string> ExecuteLookup(LookupGroup group)
        {
            var resolved = new Dictionary<string, string>(StringComparer.Ordinal);
            // With no executor or no ids, an empty result is returned without making a call.
            if (_lookupExecutor == null || group.Ids.Count == 0)
            {
                return resolved;
            }

            // The executor gets a list copy of the group's distinct ids.
            var rows = _lookupExecutor(
                group.Lookup.LookupTable, group.Lookup.PkColumn, group.Lookup.LabelColumn, group.Ids.ToList());
            if (rows == null)
            {
                return resolved;
            }

            foreach (var kvp in rows)
            {
                // Rows with empty id text are dropped, and a repeated id keeps the last label.
                // Null labels are kept, but Resolve ignores them.
                if (!string.IsNullOrEmpty(kvp.Key))
                {
                    resolved[kvp.Key] = kvp.Value;
                }
            }

            return resolved;
        }

        private static LookupQueryExecutor CreateSessionExecutor(ISession session)
        {
            // Table and column names are concatenated into the SQL text from FkCatalogue entries;
            // only the ids are bound, as the :pIds list.
            return (lookupTable, pkColumn, labelColumn, ids) =>
            {
                var resolved = new Dictionary<string, string>(StringComparer.Ordinal);
                // No session or no ids gives an empty map without a query.
                if (session == null || ids == null || ids.Count == 0)
                {
                    return resolved;
                }

                // One IN (:pIds) parameter list per table, selected columns only.
                var sql = "SELECT CAST(" + pkColumn + " AS VARCHAR(20)) AS IdVal, CAST(" + labelColumn
                          + " AS NVARCHAR(4000)) AS LabelVal FROM " + lookupTable
                          + " WHERE " + pkColumn + " IN (:pIds)";
                // The key is cast to VARCHAR(20) so its text matches the invariant integer form
                // that TryNormalizeId builds for Resolve. The label is cast to NVARCHAR(4000).
                // Both scalars are typed as strings, so every row comes back as text.
                var scalar = session.CreateSQLQuery(sql)
                                    .AddScalar("IdVal", NHibernateUtil.String)
                                    .AddScalar("LabelVal", NHibernateUtil.String);
                var rows = scalar.SetParameterList("pIds", ids.ToList()).List<object[]>();
                foreach (var row in rows)
                {
                    // A SQL NULL label arrives as null and is stored. Rows with empty id text are
                    // skipped.
                    var idText = row[0] as string;
                    var label = row[1] as string;
                    if (!string.IsNullOrEmpty(idText))
                    {
                        resolved[idText] = label;
                    }
                }

                return resolved;
            };
        }

        /// <summary>iAboriginalTorresStrait case list.</summary>
        private static string ResolveAboriginalTorresStrait(string rawValue)
        {
            // Returns null for non-integers and for codes outside 0 to 5, so Resolve falls back to
            // the raw text.
            if (!TryParseInt(rawValue, out var code))
            {
                return null;
            }

            switch (code)
            {
                case 0: return "Unknown";
                case 1: return "Both";
                case 2: return "Neither";
                case 3: return "Declined";
                case 4: return "Aboriginal";
                case 5: return "Islander";
                default: return null;
            }
        }

        /// <summary>iEmailType case list.</summary>
        private static string ResolveEmailType(string rawValue)
        {
            // Only codes 0 to 2 have a name; other integers and non-numeric text return null and
            // stay raw.
            if (!TryParseInt(rawValue, out var code))
            {
                return null;
            }

            switch (code)
            {
                case 0: return "Other";
                case 1: return "Work";
                case 2: return "Personal";
                default: return null;
            }
        }

        /// <summary>iHecsSfssDebt case list (0/2 = 1, otherwise 0).</summary>
        private static string ResolveHecs(string rawValue)
        {
            // Inverts the stored code: 0 and 2 give "1", while 1 and every other integer give "0",
            // e.g. "5" gives "0". Only non-integer text returns null and stays raw.
            if (!TryParseInt(rawValue, out var code))
            {
                return null;
            }

            switch (code)
            {
                case 0:
                    return "1";
                case 1:
                    return "0";
                case 2:
                    return "1";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Null, empty and non-integer values, decimals such as "2.0" included, are ignored without
        /// error.
        /// </summary>
        private static void AddId(HashSet<int> ids, string rawValue)
        {
            if (TryParseInt(rawValue, out var id))
            {
                ids.Add(id);
            }
        }

        private static bool TryNormalizeId(string rawValue, out string normalized)
        {
            if (TryParseInt(rawValue, out var id))
            {
                // Produces canonical invariant text, so " +7 " and "007" both become "7". This
                // must match the key format the executor returns.
                normalized = id.ToString(CultureInfo.InvariantCulture);
                return true;
            }

            normalized = null;
            return false;
        }

        private static bool TryParseInt(string rawValue, out int value)
        {
            // Null becomes empty, which fails to parse. Surrounding spaces are trimmed and a
            // leading sign is allowed. Values outside the Int32 range fail instead of overflowing.
            return int.TryParse((rawValue ?? string.Empty).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
        }

        private static string Key(string tableName, string fieldName)
        {
            // Null parts become empty, so (null, null) gives "|". A real key looks like
            // _iptblEmployee|iTitleID.
            return (tableName ?? string.Empty) + "|" + (fieldName ?? string.Empty);
        }

        /// <summary>
        /// One audit change fed to Prepare. It cannot be changed after construction.
        /// </summary>
        public struct AuditValueEntry
        {
            public AuditValueEntry(string tableName, string fieldName, string oldValue, string newValue)
            {
                TableName = tableName;
                FieldName = fieldName;
                OldValue = oldValue;
                NewValue = newValue;
            }

            public string TableName { get; }
            public string FieldName { get; }
            public string OldValue { get; }
            public string NewValue { get; }
        }

        /// <summary>
        /// Says where a foreign-key column's label lives: lookup table, key column and label
        /// column.
        /// </summary>
        private sealed class FkLookup
        {
            public FkLookup(string lookupTable, string pkColumn, string labelColumn)
            {
                LookupTable = lookupTable;
                PkColumn = pkColumn;
                LabelColumn = labelColumn;
            }

            public string LookupTable { get; }
            public string PkColumn { get; }
            public string LabelColumn { get; }

            /// <summary>Everything that affects the fetched rows (table, key and select columns): columns sharing a signature share one query and all their ids.</summary>
            public string Signature => LookupTable + "|" + PkColumn + "|" + LabelColumn;
        }

        /// <summary>
        /// Holds the ids and field keys of every FK column sharing one signature. Each key is added
        /// once, because the keys of idsByField are distinct.
        /// </summary>
        private sealed class LookupGroup
        {
            public LookupGroup(FkLookup lookup)
            {
                Lookup = lookup;
                Ids = new HashSet<int>();
                FieldKeys = new List<string>();
            }

            public FkLookup Lookup { get; }
            public HashSet<int> Ids { get; }
            public List<string> FieldKeys { get; }
        }
    }
}
