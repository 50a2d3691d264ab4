/*
 * Carries a user's account fields together with chat details, and converts them to JSON with
 * Json.NET using the property names as keys.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace AlroNex.Entity
{
    public class User
    {
        public string userid { get; set; }
        public string username { get; set; }
        public string avatar { get; set; }
        public string phone { get; set; }
        public string password { get; set; }
        public string studentno { get; set; }
        public int status { get; set; }
        public string signdate { get; set; }
        public string address { get; set; }


        public string chatdate { get; set; }
        public string lastchatcontent { get; set; }
        public int slideindex { get; set; }
        public int chatid { get; set; }
        public List<ChatList> chatdetails { get; set; }

        public User()
        {
        }

        /// <summary>
        /// Sets only the four account fields. The rest stay null or 0, and chatdetails stays null
        /// instead of becoming an empty list.
        /// </summary>
        public User(string userid, string username, string password, string phone)
        {
            this.userid = userid;
            this.username = username;
            this.password = password;
            this.phone = phone;
        }

        public string toJson()
        {
            JObject jo = JObject.FromObject(this);
            return jo.ToString();
        }

    }
}
