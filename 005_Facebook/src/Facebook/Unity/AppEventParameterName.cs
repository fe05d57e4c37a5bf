/*
 * String constants for Facebook app event parameter keys, each value carrying the fb_ prefix.
 */
namespace Facebook.Unity
{
    public static class AppEventParameterName
    {
        /// <summary>
        /// Only the string values act as keys: renaming a constant leaves the key unchanged, while
        /// editing its value changes it.
        /// </summary>
        public const string Success = "fb_success";
        public const string MaxRatingValue = "fb_max_rating_value";
        public const string PaymentInfoAvailable = "fb_payment_info_available";
        public const string NumItems = "fb_num_items";
        public const string Level = "fb_level";
        public const string Description = "fb_description";
        public const string SearchString = "fb_search_string";
        public const string RegistrationMethod = "fb_registration_method";
        public const string ContentType = "fb_content_type";
        public const string ContentID = "fb_content_id";
        public const string Currency = "fb_currency";
    }
}
