/*
 * Builds keyword-style text from objects and edits it as plain strings. KeywordCollection<T>
 * stores key/value pairs in a SortedDictionary, so output follows key sort order rather than
 * insertion order. Keyword prints its pairs as name=value or name=(a,b=1); KeywordGroup prints its
 * Keywords one per line between its name and an end string; KeywordGroups keeps groups by name and
 * joins their text. The static helpers on KeywordGroups (FindKey, GetKeyValue, SetKeyValue,
 * RemoveKeyword) work directly on strings of space-separated key=value tokens.
 */
using System;
using System.Collections.Generic;

namespace LanveTec.EvneRex.DriverShared
{
        /// <summary>
        /// KeywordCollection class
        /// </summary>
        public class KeywordCollection<T>
        {
                /// <summary>
                /// the name of this collection. could be null
                /// </summary>
                protected string name;
                /// <summary>
                /// separator among the collection members
                /// </summary>
                protected string separator;
                /// <summary>
                /// Member that stores the data.
                /// </summary>
                protected SortedDictionary<string, T> items = new SortedDictionary<string, T>();

                /// <summary>
                /// constructor
                /// </summary>
                public KeywordCollection(string _name, string _separator)
                {
                        name = _name;
                        separator = _separator;
                }

                public int Count
                {
                        get
                        {
                                return items.Count;
                        }
                }

                public string Name
                {
                        get
                        {
                                return name;
                        }
                        set
                        {
                                name = value;
                        }
                }

                public string Separator
                {
                        get
                        {
                                return separator;
                        }
                        set
                        {
                                separator = value;
                        }
                }

                /// <summary>
                /// Reading a missing key throws KeyNotFoundException; writing adds the key or
                /// replaces its value, unlike Add, which keeps an existing value.
                /// </summary>
                public T this[string keyword]
                {
                        get
                        {
                                return items[keyword];
                        }
                        set
                        {
                                items[keyword] = value;
                        }
                }

                /// <summary>
                /// Returns true if the collection contains the key.
                /// </summary>
                public bool Contains(string key)
                {
                        return items.ContainsKey(key);
                }

                /// <summary>
                /// Null keys and keys already present are ignored, leaving the stored value
                /// untouched. Returning this lets calls chain, as in kw.Add("a").Add("b", "1").
                /// </summary>
                public KeywordCollection<T> Add(string key, T val)
                {
                        if (key != null)
                                if (!Contains(key))
                                        items.Add(key, val);
                        return this;
                }

                public KeywordCollection<T> Add(string key)
                {
                        // For Keyword, default(T) is a null string, so the key later prints bare,
                        // without "=value".
                        return Add(key, default(T));
                }

                /// <summary>
                /// Clear all
                /// </summary>
                public void Clear()
                {
                        items.Clear();
                }


                /// <summary>
                /// Remove item based on key
                /// </summary>
                public void Remove(string key)
                {
                        items.Remove(key);
                }

                /// <summary>
                /// Merge collection
                /// </summary>
                public bool Merge(KeywordCollection<T> other, bool keepOld)
                {
                        // Only collections with equal Name values merge; otherwise this returns
                        // false and nothing changes. For keys in both, keepOld true keeps this
                        // collection's value and false takes other's; keys only in other are
                        // added. Values are stored as given, so Keyword objects merged into a
                        // KeywordGroup are the same objects other holds.
                        if (name != other.Name)
                                return false;

                        foreach (KeyValuePair<string, T> node in other.items)
                        {
                                if (Contains(node.Key))
                                {
                                        if (!keepOld)
                                                this[node.Key] = node.Value;
                                        continue;
                                }
                                else
                                        Add(node.Key, node.Value);
                        }
                        return true;
                }

                /// <summary>
                /// Copy contents
                /// </summary>
                public void CopyTo(KeywordCollection<T> kw)
                {
                        // The target is cleared first so the direct items.Add below never meets a
                        // duplicate key. Its name and separator are overwritten with this
                        // collection's values.
                        kw.Clear();
                        kw.name = name;
                        kw.separator = separator;
                        foreach (KeyValuePair<string, T> node in items)
                                kw.items.Add(node.Key, node.Value);
                }
        }

        /// <summary>
        /// Keyword class, a collection of keywords
        /// </summary>
        public class Keyword : KeywordCollection<string>
        {
                /// <summary>
                /// A comma separates the keyword's items when printed.
                /// </summary>
                public Keyword(string name)
                        : base(name, ",")
                {
                }

                public Keyword(string name, string val)
                        : base(name, ",")
                {
                        // val becomes a key with a null value, so new Keyword("opt", "x") prints
                        // "opt=x". A null val is dropped by Add, leaving an empty keyword that
                        // prints as its name.
                        Add(val);
                }

                /// <summary>
                /// Clone
                /// </summary>
                public Keyword Clone()
                {
                        // The null name is only temporary; CopyTo replaces it with this keyword's
                        // name.
                        Keyword kw = new Keyword(null);
                        CopyTo(kw);
                        return kw;
                }
                /// <summary>
                /// Returns the keyword text
                /// </summary>
                public override string ToString()
                {
                        // Produces null without a name. Example: name "opt" with items a (null
                        // value) and b ("1") gives "a", then ",b=1", and paren is set, so the
                        // result is "opt=(a,b=1)". A single bare item a gives "opt=a".
                        if (name == null)
                                return null;

                        // Parentheses are added when there is more than one item or when any item
                        // carries a value.
                        bool paren = false;
                        string keywords = null;
                        foreach (KeyValuePair<string, string> node in items)
                        {
                                if (keywords != null)
                                {
                                        keywords += separator;
                                        paren = true;
                                }
                                keywords += node.Key;
                                if (node.Value != null)
                                {
                                        keywords = keywords + "=" + node.Value;
                                        paren = true;
                                }
                        }
                        if (paren)
                                keywords = "(" + keywords + ")";
                        // An empty name returns just the keyword list, such as "(a,b=1)"; with no
                        // items the name alone is returned.
                        if (keywords != null && keywords.Length > 0)
                        {
                                if (name.Length > 0)
                                        return name + "=" + keywords;

                                return keywords;
                        }
                        return name;
                }
        }

        /// <summary>
        /// Group of keywords, in the form of name=free-form keywords end
        /// </summary>
        public class KeywordGroup : KeywordCollection<Keyword>
        {
                /// <summary>
                /// Text appended after the last keyword line when the group is printed.
                /// </summary>
                private string end;

                /// <summary>
                /// The "\n" separator puts each keyword on its own line.
                /// </summary>
                public KeywordGroup(string _name, string _end)
                        : base(_name, "\n")
                {
                        end = _end;
                }
                public KeywordGroup Clone()
                {
                        // CopyTo fills in the name and copies the Keyword references, so the clone
                        // and the original share their Keyword objects.
                        KeywordGroup grp = new KeywordGroup(null, end);
                        CopyTo(grp);
                        return grp;
                }


                /// <summary>
                /// Add a keyword
                /// </summary>
                public Keyword Create(string key)
                {
                        // If the key already exists, Add ignores the new Keyword and the existing
                        // one is returned unchanged. Overwrite removes the key first so a fresh
                        // Keyword is returned.
                        Add(key, new Keyword(key));
                        return this[key];
                }

                /// <summary>
                /// Create keyword and initalize the value
                /// </summary>
                public Keyword Create(string key, string val)
                {
                        // Same rule as the single-argument Create: an existing keyword is returned
                        // as it is, and val is not applied to it.
                        Add(key, new Keyword(key, val));
                        return this[key];
                }
                /// <summary>
                /// Delete the keyword first and then create a new one.
                /// </summary>
                public Keyword Overwrite(string key)
                {
                        Remove(key);
                        return Create(key);
                }

                /// <summary>
                /// Delete the keyword first and then create a new one with the val.
                /// </summary>
                public Keyword Overwrite(string key, string val)
                {
                        Remove(key);
                        return Create(key, val);
                }

                public override string ToString()
                {
                        // Without a name the result is null. Example: group "G" with end "END",
                        // Create("b") and Create("a", "1") prints "G\na=1\nb\nEND". Keys come out
                        // sorted, and the bare keyword b prints as its name.
                        if (name == null)
                                return null;

                        string kw = null;
                        foreach (KeyValuePair<string, Keyword> node in items)
                        {
                                Keyword keyword = node.Value;
                                kw = kw + keyword.ToString() + separator;
                        }
                        return name + separator + kw + end;
                }
        }

        /// <summary>
        /// Groups live in a PairList keyed by group name, reached both by name and by position.
        /// Iteration, ToString and Merge walk them by position.
        /// </summary>
        public class KeywordGroups
        {
                /// <summary>
                /// Elements colleciton
                /// </summary>
                private PairList<string, KeywordGroup> groups = new PairList<string, KeywordGroup>();

                public KeywordGroups()
                {
                }
                /// <summary>
                /// Get or Set a group
                /// </summary>
                public KeywordGroup this[string keyword]
                {
                        get
                        {
                                return groups[keyword];
                        }
                        set
                        {
                                // An existing name is replaced in place. Otherwise Add(value) keys
                                // the group by value.Name, not by the keyword argument, and stores
                                // nothing when value or its Name is null.
                                if (groups.Contains(keyword))
                                {
                                        groups[keyword] = value;
                                        return;
                                }
                                else
                                        Add(value);
                        }
                }
                /// <summary>
                /// Returns the number of node
                /// </summary>
                public int Count
                {
                        get
                        {
                                return groups.Count;
                        }
                }
                /// <summary>
                /// Returns true if the collection contains the node
                /// </summary>
                public bool Contains(string keyword)
                {
                        return groups.Contains(keyword);
                }

                /// <summary>
                /// Add a node, don't add it if already exist.
                /// </summary>
                public bool Add(KeywordGroup group)
                {
                        // Returns false for a null group, a group without a name, or a name
                        // already present; the existing group is kept.
                        if (group == null || group.Name == null)
                                return false;
                        if (Contains(group.Name))
                                return false;

                        groups.Add(group.Name, group);
                        return true;
                }
                /// <summary>
                /// Clear all the child nodes
                /// </summary>
                public void Clear()
                {
                        groups.Clear();
                }

                /// <summary>
                /// remove a child node
                /// </summary>
                public void Remove(string key)
                {
                        groups.Remove(key);
                }
                /// <summary>
                /// Create a node
                /// </summary>
                public KeywordGroup Create(string groupname, string end)
                {
                        // If the group exists it is returned as it is, and the end argument is not
                        // applied to it.
                        if (!Contains(groupname))
                                Add(new KeywordGroup(groupname, end));
                        return this[groupname];
                }

                /// <summary>
                /// Create a node
                /// </summary>
                public KeywordGroup Create(string groupname, string end, string separator)
                {
                        // The separator is applied only when the group is newly created; an
                        // existing group keeps its own separator.
                        if (!Contains(groupname))
                        {
                                KeywordGroup kwg = new KeywordGroup(groupname, end);
                                kwg.Separator = separator;
                                Add(kwg);
                        }
                        return this[groupname];
                }

                /// <summary>
                /// Merge 2 keyword-group, it can takeover by overwriting with keepOld = false or take the primary ones and keep the old when keepOld = true
                /// </summary>
                public void Merge(KeywordGroups other, bool keepOld)
                {
                        // Groups present in both are merged keyword by keyword. With keepOld
                        // false, a whole Keyword object from other replaces this one's. Groups
                        // missing here are added as a Clone, a separate KeywordGroup object; the
                        // Keyword objects inside it are still shared.
                        for (int i = 0; i < other.groups.Count; ++i)
                        {
                                KeywordGroup cg = other.groups[i].Value;
                                if (Contains(cg.Name))
                                        this[cg.Name].Merge(cg, keepOld);
                                else
                                        Add(cg.Clone());
                        }
                }

                public override string ToString()
                {
                        // Returns null when there are no groups.
                        string outs = null;
                        for (int i = 0; i < groups.Count; ++i)
                                outs += groups[i].Value.ToString();
                        return outs;
                }

                public KeywordGroups Clone()
                {
                        // Each existing group object is passed to Add rather than a Clone of it,
                        // unlike Merge.
                        KeywordGroups grps = new KeywordGroups();
                        for (int i = 0; i < groups.Count; ++i)
                                grps.Add(groups[i].Value);
                        return grps;
                }

                /// <summary>
                /// Returns null when the key is absent, "" when the key has no '=', and otherwise
                /// the value up to the first space. Example: s "opt key=val rest", key "key":
                /// FindKey gives 4, start becomes 7, there is no LF, so s becomes "=val rest", then
                /// "val rest", and the result is "val".
                /// </summary>
                public static string GetKeyValue(string s, string key)
                {
                        int start = FindKey(s, key);
                        if (start < 0)
                                return null;
                        start += key.Length;
                        // The LF search starts one character past the key, capped at the string
                        // length, so only the key's own line is examined.
                        int end = s.IndexOf('\n', Math.Min(start + 1, s.Length));
                        //select only this line
                        if (end > start + 1)        //more stuff on this line
                                s = s.Substring(start, end - start).Trim();
                        else						//last line
                                s = s.Substring(start).Trim();
                        if (s.Length == 0 || s[0] != '=')	//no more
                                return "";
                        s = s.Substring(1).Trim();			//skip the '='

                        //get the value
                        start = s.IndexOf(' ');
                        // The value ends at the first space; "key=" with nothing after it returns
                        // "".
                        if (start > 0)
                                return s.Substring(0, start);

                        return s;
                }

                /// <summary>
                /// Returns false and leaves src unchanged when the key is absent. Example: src "a
                /// key=1 b", key "key", val "2": start is 2, src becomes "a " + " key=2", the old
                /// value "1" is skipped, and " b" is appended, giving "a  key=2 b".
                /// </summary>
                public static bool SetKeyValue(ref string src, string key, string val)
                {
                        string s = src;
                        int start = FindKey(s, key);
                        if (start < 0)
                                return false;
                        src = s.Substring(0, start);
                        // A null or empty val drops the key and its old value; the example above
                        // would give "a  b".
                        if (val != null && val.Length > 0)
                                src = src + ' ' + key + '=' + val;
                        s = s.Substring(start + key.Length).Trim();
                        // If the key has no '=', all the text after it is appended back unchanged.
                        if (s.Length > 0)
                                if (s[0] == '=')
                                {
                                        s = s.Substring(1).Trim();
                                        start = s.IndexOf(' ');
                                        if (start > 0)		//ok, more keywords
                                                src += s.Substring(start);
                                }
                                else
                                        src = src + ' ' + s;	//add back the rest

                        return true;
                }

                /// <summary>
                /// Remove key and value 
                /// </summary>
                public static string RemoveKeyword(string s, string key)
                {
                        return RemoveKeyword(s, key, true);
                }

                /// <summary>
                /// Returns the index of the first match followed by a space, '=', LF or CR, or by
                /// the end of the string. The character before the match is not examined.
                /// </summary>
                public static int FindKey(string s, string key)
                {
                        int start = -1;
                        // Matches that run into other text are skipped. For key "ab" in "abc
                        // ab=1", index 0 is followed by 'c' and rejected, and index 4 is returned.
                        while (start + 1 < s.Length)
                        {
                                start = s.IndexOf(key, start + 1);
                                if (start < 0)
                                        return -1;
                                int index = start + key.Length;
                                if (index >= s.Length)
                                        return start;
                                if (IsSeparator(s[index]))
                                        return start;
                        }
                        return -1;
                }

                public static bool IsSeparator(char c)
                {
                        // Tab is not in this set, so a key followed by a tab does not count as a
                        // match.
                        return (c == ' ' || c == '=' || c == '\n' || c == '\r');
                }
                /// <summary>
                /// removed key and its value only if removekeyvalue is true
                /// </summary>
                public static string RemoveKeyword(string s, string key, bool removekeyvalue)
                {
                        // Example: "a key=1 b" with key "key" gives "a  b" when removekeyvalue is
                        // true. It gives "a 1 b" when it is false: the key and '=' are dropped but
                        // the value is kept. A key without '=' keeps all the text after it; an
                        // absent key returns s unchanged.
                        string _pre = null;
                        int start = FindKey(s, key);
                        if (start < 0)	//not found
                                return s;

                        _pre = s.Substring(0, start);
                        s = s.Substring(start + key.Length).Trim();
                        if (s.Length > 0)
                                if (s[0] == '=')
                                {
                                        s = s.Substring(1).Trim();
                                        if (removekeyvalue)
                                        {
                                                start = s.IndexOf(' ');
                                                if (start > 0)		//ok, more keywords
                                                        _pre += s.Substring(start);
                                        }		//skip value
                                        else
                                                _pre += s;
                                }
                                else
                                        _pre += s;

                        return _pre;
                }

        }
}
