/*
 * Attribute that attaches an integer order to a member; the constructor sets it and Order can
 * change it.
 */
using System;

namespace Editors
{
    public class PropertyOrderAttribute : Attribute
    {
        int _nOrder;
        public int Order
        {
            get { return _nOrder; }
            set { _nOrder = value; }
        }
        public PropertyOrderAttribute(int nOrder)
        {
            _nOrder = nOrder;
        }

    }
}
