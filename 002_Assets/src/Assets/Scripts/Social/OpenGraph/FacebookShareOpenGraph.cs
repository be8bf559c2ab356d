/*
 * Builds the object URL that StartFacebookShareAction later sends as a share parameter, keeping it
 * in ReturnUrl.
 */
using UnityEngine;

namespace Assets.Scripts.Social.OpenGraph
{
    public class FacebookShareOpenGraph
    {
        public string ReturnUrl { get; set; }
        public OpenGraphObjectInfo OpenGraphObjectInfo { get; set; }

        /// <summary>
        /// OpenGraphObjectInfo must be set first. A null or empty name leaves ReturnUrl as it was.
        /// Example: "Ann Lee" gives "server/Object?name=AnnLee", then openGraphObjectString is
        /// appended unchanged.
        /// </summary>
        public void QueryBuilder(string userName, string openGraphServerUrl, string openGraphObjectString, bool isPost = false)
        {
            if (string.IsNullOrEmpty(userName))
            {
                return;
            }

            // Posts keep the spaces but URL-escape the name. Other calls remove spaces and do not
            // escape anything.
            var userNameAsString = !isPost ? userName.Replace(" ", string.Empty) : WWW.EscapeURL(userName);

            string query = string.Format("{0}?name={1}", OpenGraphObjectInfo.FacebookAssociatedObject, userNameAsString);
            query += openGraphObjectString;
            query = string.Format("{0}/{1}", openGraphServerUrl, query);

            ReturnUrl = query;
        }
    }
}
