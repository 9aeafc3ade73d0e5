/*
 * Reads per-element descriptions from a variable's AddData element and looks them up by one or two
 * indices. Each Description element's attribute holds "i" or "i,j". A missing second index is
 * stored as 0, so "3" and "3,0" share one key.
 */
using System;
using Lanvonor.Extensions;
using System.Xml.Linq;
using Lanvonor.Analysis.Utility;

namespace Lanvonor.Variables
{
    class ElementComents
    {
        private TupleKeyDictionary<Int32, Int32, string> _descriptions = new TupleKeyDictionary<Int32, Int32, string>();
        public bool IsValid { get; set; }
        const int noDim = 0;

        public ElementComents(XElement varEl)
        {
            IsValid = false;

            // Without an AddData child the instance stays invalid and every lookup gives null.
            var addData = varEl.Element(XMLNames.AddData_El);
            if (addData == null)
            {
                return;
            }

            var comments = addData.Descendants(XMLNames.Description_El);
            foreach (var el in comments)
            {
                string t = el.Attribute(XMLNames.Description_Attr_Element).Value.ToString();
                string[] f = t.Split(',');
                string val = el.Value.ToString();

                Int32 index1 = 0;
                Int32 index2 = noDim;

                // A non-integer index, more than two indices or a repeated key stops reading and
                // leaves IsValid false. Descriptions stored before that point stay available to
                // Comment.
                if ((f.Length > 0) && (!Int32.TryParse(f[0], out index1)))
                {
                    return;
                }
                if ((f.Length > 1) && (!Int32.TryParse(f[1], out index2)))
                {
                    return;
                }
                if (f.Length > 2)
                {
                    return;
                }

                if (!_descriptions.ContainsKey(index1, index2))
                {
                    _descriptions.Add(index1, index2, val);
                }
                else
                {
                    return;
                }
            }

            IsValid = true;
        }

        /// <summary>
        /// Returns null when no description is stored for the index pair.
        /// </summary>
        public string Comment(int dim1, int dim2 = noDim)
        {
            if (_descriptions.ContainsKey(dim1, dim2))
            {
                return _descriptions[dim1, dim2];
            }
            return null;
        }
    }
}
