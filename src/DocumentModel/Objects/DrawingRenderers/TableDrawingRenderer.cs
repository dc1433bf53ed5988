/*
 * Declares a renderer with an instance Render taking a diagram context and object, and a static
 * RenderTable taking a Graphics surface.
 */
namespace Quaratia.Legacy.Version3_1.DocumentModel.Objects.DrawingRenderers {
	using System.Drawing;

	internal class TableDrawingRenderer {
		public TableDrawingRenderer() {
		}

		public void Render(Quaratia.Legacy.Version3_1.DocumentModel.DiagramEditor.DiagramRenderingContext ctx, object obj) {
		}

		public static void RenderTable(Graphics gfx) {
		}
	}
}
