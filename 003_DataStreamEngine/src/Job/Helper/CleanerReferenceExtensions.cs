/*
 * Queries and edits a list of cleaner references by their concrete subtype. The Have methods test
 * whether an external or embedded reference is present, and some also require its IsExecutable to
 * be set. The Ensure methods return the first reference of a subtype and append a new one when
 * none exists. A null collection answers false from every test and null from both Ensure methods.
 */
using DataStream.Engine.Job.CleanerManagement;
using System.Collections.Generic;
using System.Linq;

namespace DataStream.Engine.Job.Helper
{
    public static class CleanerReferenceExtensions
    {
        // External //
        public static bool HaveExternal(this IEnumerable<CleanerReference> cleanerReferences)
        {
            if (cleanerReferences == null)
            {
                return false;
            }

            return cleanerReferences.Any(cref => cref is CleanerReferenceExternal);
        }
        public static bool HaveExternalValid(this IEnumerable<CleanerReference> cleanerReferences)
        {
            if (cleanerReferences == null)
            {
                return false;
            }

            return cleanerReferences.Any(cref => (cref is CleanerReferenceExternal) && cref.IsExecutable );
        }
        /// <summary>
        /// Only the first external reference is returned, and any others stay in the collection
        /// untouched. Calling this twice on the same collection returns the same instance, because
        /// the second call finds the one the first call added.
        /// </summary>
        public static CleanerReferenceExternal EnsureExternal(this CleanerReferenceCollection cleanerReferences)
        {
            if (cleanerReferences == null)
            {
                return null;
            }

            var external = cleanerReferences.FirstOrDefault(cref => cref is CleanerReferenceExternal) as CleanerReferenceExternal;
            if (external == null)
            {
                external = new CleanerReferenceExternal();
                cleanerReferences.Add(external);
            }

            return external;
        }

        // Embedded //
        public static bool HaveEmbedded(this IEnumerable<CleanerReference> cleanerReferences)
        {
            if (cleanerReferences == null)
            {
                return false;
            }

            return cleanerReferences.Any(cref => cref is CleanerReferenceEmbedded);
        }
        /// <summary>
        /// Enumerable.All is true for an empty collection, so an empty, non-null list counts as
        /// only embedded, while HaveEmbedded on the same list is false.
        /// </summary>
        public static bool HaveOnlyEmbedded(this IEnumerable<CleanerReference> cleanerReferences)
        {
            if (cleanerReferences == null)
            {
                return false;
            }

            return cleanerReferences.All(cref => cref is CleanerReferenceEmbedded);
        }
        public static bool HaveEmbeddedValid(this IEnumerable<CleanerReference> cleanerReferences)
        {
            if (cleanerReferences == null)
            {
                return false;
            }

            return cleanerReferences.Any(cref => (cref is CleanerReferenceEmbedded) && cref.IsExecutable);
        }
        public static CleanerReferenceEmbedded EnsureEmbedded(this CleanerReferenceCollection cleanerReferences)
        {
            if (cleanerReferences == null)
            {
                return null;
            }

            var embedded = cleanerReferences.FirstOrDefault(cref => cref is CleanerReferenceEmbedded) as CleanerReferenceEmbedded;
            if (embedded == null)
            {
                embedded = new CleanerReferenceEmbedded();
                cleanerReferences.Add(embedded);
            }

            return embedded;
        }
        /// <summary>
        /// Embedded references and null have no file name here, so both give null; the is-pattern
        /// is false for null input rather than throwing.
        /// </summary>
        public static string FileName(this CleanerReference cleanerReference)
        {
            if(cleanerReference is CleanerReferenceExternal externalReference)
            {
                return externalReference.FileName;
            }
            return null;
        }
    }
}
