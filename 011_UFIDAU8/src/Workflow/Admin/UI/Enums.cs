/*
 * Declares two UI enums: ViewType names the panes and boxes of the admin workspace.
 * MenuAboutMessage names tree view, model and shape events such as open, new, close, save,
 * selection, copy and delete.
 */
namespace UFIDA.U8.Workflow.Admin.UI
{
    #region ViewType enum
    public enum ViewType
    {
        SoLutionManager,
        ToolBox,
        TempleteBox,
        WorkPlace,
        TreeView,
        InstanceVariable,
        InstanceTime
    }
    #endregion ViewType enum

    #region MenuAboutMessage enum
    public enum MenuAboutMessage
    {
        TreeView,
        ModalOpen,
        ModalNew,
        ModalClose,
        ModalSaved,
        ModalSelected,
        ShapeSelected,
        ShapeDeSelected,
        ShapeTemplateSelected,
        ShapeTemplateDeSelected,
        ShapesCopyed,
        ShapesImageCopyed,
        ShapesDeleted
    }
    #endregion MenuAboutMessage enum
}
