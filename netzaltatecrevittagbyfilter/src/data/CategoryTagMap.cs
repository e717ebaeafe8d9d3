/*
 * Pairs a display name with an element category and the category of tags that annotate it; tagging
 * by category lists tag types from TagType.
 */
using System;
using Autodesk.Revit.DB;

namespace net.zaltatec.revit.tagbyfilter.data {
    public class CategoryTagMap {
        public CategoryTagMap(string name, BuiltInCategory type, BuiltInCategory tagtype) {
            Name = name;
            Type = type;
            TagType = tagtype;
        }

        public string Name{get;set;}
        public BuiltInCategory Type { get; set; }
        public BuiltInCategory TagType { get; set; }
    }
}
