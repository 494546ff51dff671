/*
 * Adds entity creation to the editing commands. A subclass raises ItemCreated for each new entity,
 * and the handler wired in the constructor passes that entity and its transaction to the builder
 * for marking.
 */
namespace RENMEVIO.Commands
{
    public abstract class DTM_Item_draw_cmd : DTM_Item_edit_base_cmd
    {
        public System.EventHandler<ZWLibrary.EntityEventArgs> ItemCreated;

        protected RENMEVIO.Services.ZWCAD.ILayerProvider layerProvider { get; set; }
        protected RENMEVIO.Services.DTM_Item_builder builder;

        protected DTM_Item_draw_cmd(RENMEVIO.Services.ZWCAD.ILayerProvider layers) : base()
        {
            layerProvider = layers;

            ItemCreated += Mark;
        }

        protected void Mark(object sender, ZWLibrary.EntityEventArgs e)
        {
            // builder is assigned only by subclasses, so it must be set before ItemCreated is
            // raised.
            builder.Mark(e.entity, e.tr);
        }
    }
 }
