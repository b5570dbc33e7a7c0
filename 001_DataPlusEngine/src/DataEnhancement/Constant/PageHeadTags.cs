/*
 * Lower-case name values for HTML head meta tags, arranged in three groups. The plain name tags
 * are such as "keywords" and "author". The "article:" properties carry times, author, section and
 * tag. The "og:" properties of the Open Graph protocol carry title, site, contact and location
 * fields. Most entries have a title-case counterpart in KnownMetaTags.
 */
namespace DataPlus.Engine.DataEnhancement.Constant
{
	public class PageHeadTags
	{
		// Keywords & descriptions
		public const string Meta_Keywords = "keywords";
		public const string Meta_Description = "description";

		// Author & Copyright
		public const string Meta_Subject = "subject";
		public const string Meta_Copyright = "copyright";
		public const string Meta_Language = "language";
		public const string Meta_Revised = "revised";
		public const string Meta_Abstract = "abstract";
		public const string Meta_Topic = "topic";
		public const string Meta_Summary = "summary";
		public const string Meta_Classification = "classification";

		// Author
		public const string Meta_Author = "author";
		public const string Meta_Designer = "designer";
		/// <summary>
		/// Unlike most entries, this one has no counterpart in KnownMetaTags.
		/// </summary>
		public const string Meta_Reply_To = "reply-to";
		public const string Meta_Owner = "owner";
		public const string Meta_Url = "url";

		/// <summary>
		/// The value is lower case, while KnownMetaTags spells the same field "Identifier-Url".
		/// </summary>
		public const string Meta_Identifier_URL = "identifier-url";
		public const string Meta_Directory = "directory";
		public const string Meta_Category = "category";
		public const string Meta_Coverage = "coverage";
		public const string Meta_Distribution = "distribution";
		public const string Meta_Rating = "rating";
		public const string Meta_Revisit_After = "revisit-after";

		// Open Graph Protocol
		public const string MetaArticle_PublishedTime = "article:published_time";
		public const string MetaArticle_ModifiedTime = "article:modified_time";
		public const string MetaArticle_ExpirationTime = "article:expiration_time";
		public const string MetaArticle_Author = "article:author";
		public const string MetaArticle_Section = "article:section";
		/// <summary>
		/// Singular here, while the KnownMetaTags counterpart is "Tags".
		/// </summary>
		public const string MetaArticle_Tag = "article:tag";

		// Open Graph
		public const string MetaOG_Title = "og:title";
		public const string MetaOG_Type = "og:type";
		public const string MetaOG_Url = "og:url";
		public const string MetaOG_Image = "og:image";
		/// <summary>
		/// Uses an underscore, while the address fields below use hyphens, as in
		/// "og:street-address".
		/// </summary>
		public const string MetaOG_Site_Name = "og:site_name";
		public const string MetaOG_Description = "og:description";
		public const string MetaOG_Email = "og:email";
		public const string MetaOG_Phone_Number = "og:phone_number";
		public const string MetaOG_Fax_Number = "og:fax_number";
		public const string MetaOG_Latitude = "og:latitude";
		public const string MetaOG_Longitude = "og:longitude";
		public const string MetaOG_Street_Address = "og:street-address";
		public const string MetaOG_Locality = "og:locality";
		public const string MetaOG_Region = "og:region";
		public const string MetaOG_Postal_Code = "og:postal-code";
		public const string MetaOG_Country_Name = "og:country-name";
	}
}
