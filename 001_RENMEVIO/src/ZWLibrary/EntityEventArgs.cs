using System;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // The entity just drawn or changed, with the transaction it is open in.
    public class EntityEventArgs : EventArgs
    {
        public Entity entity;

        public Transaction tr;

        public EntityEventArgs(Entity entity, ref Transaction tr)
        {
            this.entity = entity;
            this.tr = tr;
        }
    }
}
