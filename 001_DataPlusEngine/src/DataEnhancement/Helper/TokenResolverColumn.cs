/*
 * Supplies token values to the token processor by looking names up in the current row dictionary,
 * which is swapped in through Row before each substitution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLio.Core.Text.Serialisation.Scripting.Interfaces;

namespace DataPlus.Engine.DataEnhancement.Helper
{
    public class TokenResolverColumn : ITokenResolver
    {
        private IDictionary<string, string> _currentRow; 

        public TokenResolverColumn()
        {
        }

        internal IDictionary<string, string> Row
        {
            get => _currentRow;
            set => _currentRow = value;
        }

        /// <summary>
        /// Returns the row's string for the name, or null when the row has no such key.
        /// </summary>
        public object ResolveTokenValue(string strName)
        {
            if (_currentRow.TryGetValue(
                    strName, out string tValue))
            {
                return tValue;
            }

            return null;
        }

        /// <summary>
        /// Returns a copied array of the row's key names, filtered when a predicate is given, and
        /// an empty sequence when no row is set.
        /// </summary>
        public IEnumerable<string>
            ListTokenNames(Predicate<string> predicateFilter)
        {
            if (_currentRow == null)
            {
                return Enumerable.Empty<string>();
            }

            if (predicateFilter == null)
            {
                return _currentRow.Keys.ToArray();
            }

            return _currentRow.Keys.Where(name => predicateFilter(name)).ToArray();
        }
    }
}
