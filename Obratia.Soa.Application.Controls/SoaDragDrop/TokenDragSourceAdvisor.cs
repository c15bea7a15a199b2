using System.Windows;
using Obratia.Soa.Vocabulary.Tokens;
namespace Obratia.Soa.Application.SoaDragDrop
{
    /// <summary>
    /// An advisor for controlling the support drag and dropping Tokens.
    /// </summary>
    public class TokenDragSourceAdvisor : IDragSourceAdvisor
    {
        #region Fields
        /// <summary>
        /// Holds the source UIElement
        /// </summary>
        private UIElement sourceElement;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the source UIElement.
        /// </summary>
        public UIElement SourceElement
        {
            get { return sourceElement; }
            set { sourceElement = value; }
        }
        #endregion

        #region IDragSourceAdvisor
        /// <summary>
        /// Gets the data that should be transferred.
        /// </summary>
        /// <param name="draggedItem">Item to be dragged.</param>
        /// <returns>Data to be transferred.</returns>
        public DataObject GetDataObject(object draggedItem)
        {
            // Null is returned for anything that is not a non-literal Token, so literal pieces and
            // foreign items never start a drag.
            DataObject dataObject = null;

            Token token = draggedItem as Token;
            // Literals are excluded because they are the editable text kept between tokens, and
            // the drop advisor refuses them as well.
            if (token != null && !(token is Literal))
            {
                //Create a new DataObject that allows us to attach object references
                dataObject = new DataObject(typeof(Token), token);
            }

            return dataObject;
        }
        /// <summary>
        /// Gets the UIElement that should be adorned.
        /// </summary>
        /// <param name="draggedElement">UIElement to be dragged.</param>
        /// <returns>UIElement that should be adorned.</returns>
        public UIElement GetAdornElement(UIElement draggedElement)
        {
            // The dragged element itself is adorned; no separate visual is built for the drag.
            return draggedElement;
        }
        #endregion Methods
    }
}
