namespace DraveTo
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Specifies the name of a tweakable variable.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class TweakableAttribute : Attribute
    {
        public string TweakName;

        public TweakableAttribute(string TweakName)
        {
            this.TweakName = TweakName;
        }
    }

    /// <summary>
    /// Specifies the name and collection named index of a tweakable variable.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class TweakableCollectionAttribute : TweakableAttribute
    {
        /// <summary>
        /// An implementation of TweakableCollectionSearch.
        /// </summary>
        public Type ComparerType;

        public TweakableCollectionAttribute(string TweakName, Type ComparerType) : base(TweakName)
        {
            this.ComparerType = ComparerType;
        }
    }

    /// <summary>
    /// A tweakable is an object that can be manipulated to modify the properties of other objects and find them again.
    /// </summary>
    public class Tweakable
    {
        /// <summary>
        /// Attempts to set the name of the tweaked value.  At top level, the first portion will be matched to a TweakableAttribute.
        /// </summary>
        public virtual void SetValue(string NewValue)
        {
        }

        /// <summary>
        /// Gets the name of the tweaked value, or null if it cannot be obtained.
        /// </summary>
        public virtual string GetValue()
        {
            return string.Empty;
        }

        /// <summary>
        /// Finds the tweakable at a certain path.
        /// </summary>
        /// <param name="Path">Path here.</param>
        /// <param name="On">The top-level path in which to search for TweakableAttributes.</param>
        public static Tweakable FindTweakable(string Path, object On)
        {
            // The path is split on dots. Each token names a tweakable member, matched without
            // regard to case. The exception is the token after a collection name, which is the key
            // given to that collection's search.
            string[] Tokens = Path.Split(new char[] { '.' });
            return _FindTweakable(Tokens, 0, On);
        }

        /// <summary>
        /// Walks the path one token at a time, starting from On. Fields are checked before
        /// properties, and the first match wins. Returns null when the path ends early, when a name
        /// is not found, or when a search finds nothing.
        /// </summary>
        static Tweakable _FindTweakable(string[] Tokens, int StartIndex, object On)
        {
            if (StartIndex >= Tokens.Length)
            {
                return null;
            }
            // On must not be null here, including the value of every member passed through along
            // the path.
            Type OnType = On.GetType();
            bool ThisIsLast = StartIndex == Tokens.Length - 1;
            foreach (FieldInfo Field in OnType.GetFields())
            {
                TweakableAttribute Tweak = FindAttribute<TweakableAttribute>(Field);
                if (Tweak != null && string.Compare(Tweak.TweakName, Tokens[StartIndex], true) == 0)
                {
                    // A collection uses two tokens, its name and the key, so it can never be the
                    // last token.
                    if (Tweak is TweakableCollectionAttribute)
                    {
                        if (ThisIsLast)
                        {
                            return null; // error
                        }
                        // The comparer is created on every lookup and needs a public parameterless
                        // constructor.
                        TweakableCollectionSearch Searcher = Activator.CreateInstance((Tweak as TweakableCollectionAttribute).ComparerType) as TweakableCollectionSearch;
                        if (Searcher == null)
                        {
                            return null;
                        }
                        object ActualObject = Searcher.Search(Field.GetValue(On), Tokens[StartIndex + 1]);
                        if (ActualObject == null)
                        {
                            return null;
                        }
                        // If the key was the last token, this returns null. A path must therefore
                        // name a member inside the element that was found.
                        return _FindTweakable(Tokens, StartIndex + 2, ActualObject);
                    }
                    else
                    {
                        if (ThisIsLast)
                        {
                            return new TweakableField(Field, On);
                        }
                        else
                        {
                            return _FindTweakable(Tokens, StartIndex + 1, Field.GetValue(On));
                        }
                    }
                }
            }

            foreach (PropertyInfo Property in OnType.GetProperties())
            {
                TweakableAttribute Tweak = FindAttribute<TweakableAttribute>(Property);
                // Collection attributes are only matched on fields, not on properties.
                if (Tweak != null && !(Tweak is TweakableCollectionAttribute) && 
                    string.Compare(Tweak.TweakName, Tokens[StartIndex], true) == 0)
                {
                    if (ThisIsLast)
                    {
                        return new TweakableProperty(Property, On);
                    }
                    else
                    {
                        return _FindTweakable(Tokens, StartIndex + 1, Property.GetValue(On, null));
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first attribute of the given type, not counting inherited attributes, or
        /// null if there is none. A TweakableCollectionAttribute also counts as a
        /// TweakableAttribute.
        /// </summary>
        static AttributeType FindAttribute<AttributeType>(MemberInfo Member) where AttributeType : class
        {
            object[] Attributes = Member.GetCustomAttributes(false);
            foreach (object Attribute in Attributes)
            {
                if (Attribute is AttributeType)
                {
                    return Attribute as AttributeType;
                }
            }
            return default(AttributeType);
        }
    }

    /// <summary>
    /// This implementation works on properties.
    /// </summary>
    public class TweakableProperty : Tweakable
    {
        PropertyInfo Property;
        object Owner;
        public TweakableProperty(PropertyInfo Property, object Owner)
        {
            this.Property = Property;
            this.Owner = Owner;
        }

        public override string GetValue()
        {
            // A null value gives null. Other values must be convertible to string through
            // Convert.ChangeType.
            return Convert.ChangeType(Property.GetValue(Owner, null), typeof(string)) as string;
        }

        public override void SetValue(string NewValue)
        {
            // Convert.ChangeType uses the current culture, so the same number text can parse
            // differently on different machines. A type without IConvertible throws
            // InvalidCastException.
            Property.SetValue(Owner, Convert.ChangeType(NewValue, Property.PropertyType), null);
        }
    }

    /// <summary>
    /// This implementation works on fields.
    /// </summary>
    public class TweakableField : Tweakable
    {
        FieldInfo Field;
        object Owner;
        public TweakableField(FieldInfo Field, object Owner)
        {
            this.Field = Field;
            this.Owner = Owner;
        }

        public override string GetValue()
        {
            return Convert.ChangeType(Field.GetValue(Owner), typeof(string)) as string;
        }

        public override void SetValue(string NewValue)
        {
            // Follows the same conversion rules as TweakableProperty.SetValue.
            Field.SetValue(Owner, Convert.ChangeType(NewValue, Field.FieldType));
        }
    }
}
