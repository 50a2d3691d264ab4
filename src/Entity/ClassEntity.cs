/*
 * Data holder for a class group and the schedule entries attached to it. ToJson turns every public
 * property, including the nested schedulelist, into indented JSON text.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace AlroNex.Entity
{
    class ClassEntity
    {
        public int classid { get; set; }
        public string classname { get; set; }
        public string classcode { get; set; }
        public int usercount { get; set; }
        public string selectclassname { get; set; }
        public List<ScheduleDetail> schedulelist { get; set; }
        public ClassEntity()
        {

        }


        public String ToJson()
        {
            JObject jobject = JObject.FromObject(this);
            return jobject.ToString();
        }
    }
}
