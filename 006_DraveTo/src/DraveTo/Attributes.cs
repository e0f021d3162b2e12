/*
 * Marker attributes for classes: Category and Description store a string passed to their
 * constructors. Component and Node carry no data and only tag a class. The script nodes pair Node
 * with Category.
 */
using System;

namespace DraveTo
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CategoryAttribute : Attribute
    {
        public string Category;
        public CategoryAttribute(string _category)
        {
            Category = _category;
        }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class DescriptionAttribute : Attribute
    {
        public string Description;
        public DescriptionAttribute(string _desc)
        {
            Description = _desc;
        }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class ComponentAttribute : Attribute
    {
        public ComponentAttribute() { }
    }
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeAttribute : Attribute
    {
        public NodeAttribute() { }
    }
}
