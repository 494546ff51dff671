using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;

namespace RENMEVIO.Model
{
    /// <summary>
    /// Klasa umożliwia dostęp do linii przekroju poprzecznego na podstawie elementu drawlibrary
    /// </summary>
    public class RENMEVIO_CrossectionProfileLine : RENMEVIO_CrossectionItem, ICrossection_Profile
    {
        /// <summary>
        /// Wraps an entity that is already open, so no transaction is needed here.
        /// </summary>
        public RENMEVIO_CrossectionProfileLine(Entity e) : base(e)
        {
        }

        /// <summary>
        /// Opens the entity by id within tr in the given mode, so tr must stay open while the
        /// wrapper is used.
        /// </summary>
        public RENMEVIO_CrossectionProfileLine(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode)
        {
        }
    }

    /// <summary>
    /// Klasa umożliwia dostepu do linii poziomej przekroju pdojłużnego na podstawie elementu drawlibrary
    /// </summary>
    public class RENMEVIO_CrossectionHorizontalLine : RENMEVIO_CrossectionItem, ICrossection_Profile
    {
        /// <summary>
        /// Shares ICrossection_Profile with the profile line, so code typed to that interface
        /// accepts either one.
        /// </summary>
        public RENMEVIO_CrossectionHorizontalLine(Entity e) : base(e)
        {
        }
        public RENMEVIO_CrossectionHorizontalLine(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode)
        {
        }
    }

    /// <summary>
    /// Klasa umożliwia dostęp do podpisu przekroju poprzecznego na podstawie elementu drawlibrary
    /// </summary>
    public class RENMEVIO_CrossectionLabel : RENMEVIO_CrossectionItem, ICrossection_Profile
    {
        /// <summary>
        /// Has the same two construction paths as the profile line: an open entity, or an id opened
        /// through tr.
        /// </summary>
        public RENMEVIO_CrossectionLabel(Entity e) : base(e)
        {
        }

        public RENMEVIO_CrossectionLabel(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode)
        {
        }
    }

    /// <summary>
    /// Klasa umożliwia dostep do linii pionowej przekroju podłużnego na podstawie elementu drawlibrary
    /// </summary>
    public class RENMEVIO_CrossectionVerticalLine : RENMEVIO_CrossectionItem, ICrossection_Profile
    {
        /// <summary>
        /// Built the same way as the other cross-section items.
        /// </summary>
        public RENMEVIO_CrossectionVerticalLine(Entity e) : base(e)
        {
        }

        public RENMEVIO_CrossectionVerticalLine(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode)
        { }
    }
}
