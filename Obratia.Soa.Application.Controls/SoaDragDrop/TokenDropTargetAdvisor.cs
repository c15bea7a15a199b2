using System;
using System.Windows;

using Obratia.Soa.Vocabulary.Tokens;

namespace Obratia.Soa.Application.SoaDragDrop
{
    /// <summary>
    /// An advisor for controlling the support dropping of tokens.
    /// </summary>
    public class TokenDropTargetAdvisor : IDropTargetAdvisor
    {
        #region Fields
        /// <summary>
        /// Holds the target UIElement
        /// </summary>
        private UIElement targetElement;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the target UIElement.
        /// </summary>
        public UIElement TargetElement
        {
            get { return targetElement; }
            set { targetElement = value; }
        }
        /// <summary>
        /// Gets the accepted type.
        /// </summary>
        public Type AcceptedDataFormat
        {
            // This type is both the format key checked on drop and the key the source advisor
            // stores the token under, so the two must stay the same.
            get { return typeof(Token); }
        }
        #endregion
        #region IDropTargetAdvisor
        /// <summary>
        /// Gets a value indicating whether the provided data can be accepted.
        /// </summary>
        /// <param name="data">Data to be accepted.</param>
        /// <returns>True if the data can be accepted.<br></br>False if the data cannot be accepted.</returns>
        public bool CanAcceptDropData(IDataObject data)
        {
            // Data with no Token format, a null payload, or a Literal all yield false.
            bool retVal = false;
            //Check for acceptable tokens data
            if (data.GetDataPresent(AcceptedDataFormat))
            {
                ////Get the dragged object so that it can be checked
                Token token = data.GetData(AcceptedDataFormat) as Token;
                //The only tokens that we can't accept are literal tokens.
                if (token != null && !(token is Literal))
                {

                    retVal = true;
                }
            }
            return retVal;
        }
        #endregion IDropTargetAdvisor
    }
}
