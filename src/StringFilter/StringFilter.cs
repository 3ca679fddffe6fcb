using System;

namespace StringFilter {

    public class StringFilter {

        /// <summary>
        /// s picks a pair of delimiters; everything from an opening delimiter to the next closing
        /// one is removed, e.g. "a (b) c" becomes "a  c". Any other s is masked case-insensitively
        /// instead.
        /// </summary>
        public static string ExplicitFilter(bool keepIfError, string mystring, string s) {
            string original = mystring, before = "", after = "";
            bool otherMethod = false;
            switch (s) {
                case "<":
                case ">":
                    before = "<";
                    after = ">";
                    break;
                case "{":
                case "}":
                    before = "{";
                    after = "}";
                    break;
                case "[":
                case "]":
                    before = "[";
                    after = "]";
                    break;
                case "(":
                case ")":
                    before = "(";
                    after = ")";
                    break;
                case @"/*":
                case @"*/":
                    before = @"/*";
                    after = @"*/";
                    break;
                case @"//":
                    before = @"//";
                    after = "\n";
                    break;
                case @"///":
                    before = @"///";
                    after = "\n";
                    break;
                default:
                    otherMethod = true;
                    before = "nothing";
                    after = "nothing";
                    break;
            }

            if (otherMethod) {
                //we need to replace the string in question with non-alphanumeric characters.
                string mask = "";
                string replacements = "!@#$%^&*";
                // The mask is random symbols of the same length as s, e.g. "cat" becomes something
                // like "#!&", so the length of the text is unchanged.
                Random generator = new Random();
                for (int i = 0; i < s.Length; i++) {
                    mask = mask + replacements[generator.Next(replacements.Length)];
                }
                // Every occurrence, in any case, is masked as ReplaceIgnoreCase replaces it.
                return ReplaceIgnoreCase(mystring, s, mask);
            } else {
                try {
                    int begin;
                    while (mystring.IndexOf(before) != -1) {
                        begin = mystring.IndexOf(before);
                        // With an opening delimiter but no closing one, IndexOf(after) is -1,
                        // Remove throws, and the catch returns the original or "" per keepIfError.
                        mystring = mystring.Remove(begin, mystring.IndexOf(after) - begin + after.Length);
                        if (mystring.IndexOf(after) < mystring.IndexOf(before)) {
                            //if we found an out-of-whack closing tag, we are going to scrap our process all together, as it means there are multiple tags inside, e.g.:  you like <B>my <U> house</U>, and are
                            // The text from begin through that closing tag is removed; with no closing
                            // tag left, the count is negative and Remove throws.
                            mystring = mystring.Remove(begin, mystring.IndexOf(after, begin) - begin).Remove(begin, after.Length);
                        }
                    }
                } catch (Exception e) {
                    if (keepIfError) {
                        return original;
                    } else {
                        return "";
                    }
                }
                return mystring;
            }
        }

        /// <summary>
        /// Filters are applied in the order given, each to the result of the previous one.
        /// </summary>
        public static string ExplicitFilter(bool keepIfError, string mystring, params string[] s) {
            foreach (string removeme in s) {
                mystring = ExplicitFilter(keepIfError, mystring, removeme);
            }
            return mystring;
        }

        public static string FilterComments(bool keepIfError, string mystring) {
            mystring = ExplicitFilter(keepIfError, mystring, "//", "/*", "///");
            return mystring;
        }
        public static string FilterMarkupTags(bool keepIfError, string mystring) {
            mystring = ExplicitFilter(keepIfError, mystring, "<"); return mystring;
        }
        /// <summary>
        /// Despite its name, this strips square brackets; FilterBrackets strips curly braces.
        /// </summary>
        public static string FilterBraces(bool keepIfError, string mystring) {
            mystring = ExplicitFilter(keepIfError, mystring, "["); return mystring;
        }
        public static string FilterBrackets(bool keepIfError, string mystring) {
            mystring = ExplicitFilter(keepIfError, mystring, "{"); return mystring;
        }
        public static string FilterParentheses(bool keepIfError, string mystring) {
            mystring = ExplicitFilter(keepIfError, mystring, "("); return mystring;
        }
        /// <summary>
        /// Matches oldValue in any case but inserts newValue as given.
        /// </summary>
        public static string ReplaceIgnoreCase(string mystring, string oldValue, string newValue) {
            string templower = mystring.ToLower();
            string lowerOld = oldValue.ToLower();
            // The search goes on after each inserted newValue, so a newValue that contains oldValue
            // is not replaced again; an empty oldValue matches nothing.
            int start = 0;
            while (lowerOld != "" && templower.IndexOf(lowerOld, start) > -1) {
                start = templower.IndexOf(lowerOld, start);
                mystring = mystring.Substring(0, start) + newValue + mystring.Substring(start + lowerOld.Length);
                templower = templower.Substring(0, start) + newValue + templower.Substring(start + lowerOld.Length);
                start += newValue.Length;
            }
            return mystring;
        }
    }
}
