/*
 * A plain record of one area's id and name, with no behavior of its own.
 */
using Newtonsoft.Json.Linq;
using AlroNex.Data;
using System.Xml.Serialization;
using Microsoft.Office.Interop.PowerPoint;
using AlroNex.Util;
using Microsoft.Office.Core;

namespace AlroNex.Entity
{
    class TestSourceArea
    {
        public int areaid { get; set; }
        public string areaname { get; set; }

    }
}
