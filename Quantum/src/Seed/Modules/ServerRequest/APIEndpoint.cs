/*
 * Collects the server URLs used by the request classes. Several are templates whose {IDENTIFIER},
 * {GROUP}, {LIMIT} and {ID} tokens CommonServerRequest fills with string.Replace before sending,
 * so a token renamed here must also be renamed there.
 */
namespace Quantum.Seed.Modules.ServerRequest {
    public class APIEndpoint {
        
        public const string BaseApiUrl = "https://game.example/api/";

        public const string SendDefectURL   = "https://products.example/api/v1/products/46/qc-feedback";
        public const string SendFeedbackURL = "https://products.example/api/v1/products/46/feedback";
        /// <summary>
        /// Substituted for {GROUP} in every gallery query and sent as the group field on upload,
        /// which keeps uploads and listings in the same group.
        /// </summary>
        public const string GalleryGroup    = "FBS";

        public const string BaseAPIGalleryURL = "https://gallery.example/api/v1/";

        /// <summary>
        /// Lists one identifier's objects whose metadata has type gallery, sorted on created_at
        /// with a leading minus (newest first), with per_page set by {LIMIT}. For example,
        /// identifier "a b" with limit 20 yields filter[identifier]=a%20b and per_page=20 once the
        /// caller escapes it.
        /// </summary>
        public const string GetGallery                          = "https://gallery.example/api/v1/objects?" +
                                                                        "filter[identifier]={IDENTIFIER}&" +
                                                                        "filter[group]={GROUP}&" +
                                                                        "filter[metadata]=type|gallery&" +
                                                                        "sort=-created_at&" +
                                                                        "per_page={LIMIT}";
        /// <summary>
        /// Same gallery filter with an empty identifier plus starred set to 1 and no per_page, so
        /// only {GROUP} needs replacing.
        /// </summary>
        public const string GetFeaturedGellery                  = "https://gallery.example/api/v1/objects?" +
                                                                        "filter[identifier]=&" +
                                                                        "filter[group]={GROUP}&" +
                                                                        "filter[metadata]=type|gallery&" +
                                                                        "filter[metadata]=starred|1&" +
                                                                        "sort=-created_at";
        /// <summary>
        /// Like the featured query, but filters on admin_choice set to 1 instead of starred.
        /// </summary>
        public const string GetEditorChoiceGellery              = "https://gallery.example/api/v1/objects?" +
                                                                        "filter[identifier]=&" +
                                                                        "filter[group]={GROUP}&" +
                                                                        "filter[metadata]=type|gallery&" +
                                                                        "filter[metadata]=admin_choice|1&" +
                                                                        "sort=-created_at";
        public const string PostGallery                         = "https://gallery.example/api/v1/objects";
        public const string DeleteGallery                       = "https://gallery.example/api/v1/objects/{ID}";
        /// <summary>
        /// {ID} is the object's integer id on the server, as passed to removeGallery and
        /// sendConfirmAdminChoice.
        /// </summary>
        public const string PostGalleryConfirmAdminChoice       = "https://gallery.example/api/v1/objects/{ID}/update/confirm-admin-choice";
    }
}
