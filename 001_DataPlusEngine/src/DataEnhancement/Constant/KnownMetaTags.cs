/*
 * Constant field names used for metadata in the engine's own result representation. Each value is
 * a title-case name, hyphenated where it has more than one word.
 */
using System;

namespace DataPlus.Engine.DataEnhancement.Constant
{
	/// <summary>
	/// Many entries pair with a PageHeadTags constant spelled the head-tag way. For example,
	/// Meta_Title "Title" pairs with og:title, and Meta_PublishedTime "Published-Time" pairs with
	/// article:published_time.
	/// </summary>
	public class KnownMetaTags
	{
		// Meta tags that will exist in representation in result includes matches 
		public const string Meta_Author = "Author";
		public const string Meta_Owner = "Owner";
		public const string Meta_Copyright = "Copyright";
		public const string Meta_Designer = "Designer";
		public const string Meta_Abstract = "Abstract";
		public const string Meta_Section = "Section";
		/// <summary>
		/// The value is plural here, while the matching head tag is "article:tag".
		/// </summary>
		public const string Meta_Tags = "Tags";
		public const string Meta_Category = "Category";
		public const string Meta_Classification = "Classification";
		public const string Meta_Description = "Description";
		public const string Meta_Keywords = "Keywords";
		public const string Meta_Rating = "Rating";
		public const string Meta_Subject = "Subject";
		public const string Meta_Summary = "Summary";
		public const string Meta_Title = "Title";
		public const string Meta_Topic = "Topic";
		public const string Meta_Type = "Type";
		public const string Meta_Url = "Url";
		/// <summary>
		/// Hyphenated here, while the Open Graph tag "og:site_name" uses an underscore.
		/// </summary>
		public const string Meta_Site_Name = "Site-Name";
		public const string Meta_Street_Address = "Street-Address";
		public const string Meta_Postal_Code = "Postal-Code";
		public const string Meta_Region = "Region";
		public const string Meta_Country_Name = "Country-Name";
		public const string Meta_Email = "Email";
		public const string Meta_Phone_Number = "Phone-Number";
		public const string Meta_Fax_Number = "Fax-Number";
		public const string Meta_Language = "Language";
		public const string Meta_Locality = "Locality";
		public const string Meta_Latitude = "Latitude";
		public const string Meta_Longitude = "Longitude";
		public const string Meta_Coverage = "Coverage";
		public const string Meta_Directory = "Directory";
		public const string Meta_Distribution = "Distribution";
		/// <summary>
		/// The value is "Identifier-Url", not upper-case URL as in the constant's name.
		/// </summary>
		public const string Meta_Identifier_URL = "Identifier-Url";
		public const string Meta_Image = "Image";
		public const string Meta_Revised = "Revised";
		public const string Meta_Revisit_After = "Revisit-After";
		/// <summary>
		/// These three time fields match the "article:" time properties in PageHeadTags.
		/// </summary>
		public const string Meta_PublishedTime = "Published-Time";
		public const string Meta_ModifiedTime = "Modified-Time";
		public const string Meta_ExpirationTime = "Expiration-Time";
	}
}
