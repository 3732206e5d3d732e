using System;
using System.Dynamic;


namespace NordaVo.Models
{
    /// <summary>
    /// Correspondence document list item
    /// </summary>
    public class CorrespondenceDocument
    {
        /// <summary>
        /// Which documents a request asks for by their viewed state.
        /// </summary>
        public enum DocumentFilterType
        {
            Unviewed,
            Viewed,
            Both
        }

        /// <summary>
        /// Gets or Sets the Document Icon
        /// </summary>
        /// <value>The document icon.</value>
        public String DocumentIcon
        {
            // String and string are the same type, so the alias spelling in this class changes
            // nothing.
            get; set;

        }

        /// <summary>
        /// Gets or Sets the Document Category
        /// </summary>
        /// <value>The document category.</value>
        public String DocumentCategory
        {
            get; set;

        }

        /// <summary>
        /// Gets or Sets the Document Type
        /// </summary>
        /// <value>The type of the document.</value>
        public String DocumentType
        {
            get; set;

        }

        /// <summary>
        /// Gets or Sets the Document Date
        /// </summary>
        /// <value>The document date.</value>
        public DateTime DocumentDate
        {
            // Holds DateTime.MinValue when the source leaves the date out.
            get; set;

        }


        /// <summary>
        /// Gets or Sets the Document Date
        /// </summary>
        /// <value>The document date.</value>
        public String DocumentDateFormatted
        {
            // Held apart from DocumentDate. Nothing here derives one from the other, so both must
            // be filled together to stay consistent.
            get; set;

        }

        /// <summary>
        /// Gets or Sets the Document Handle
        /// </summary>
        /// <value>The document handle.</value>
        public Int32 DocumentHandle
        {
            // Zero when unset, since Int32 defaults to 0.
            get; set;

        }
        
        /// <summary>
        /// Gets or Sets the user id
        /// </summary>
        /// <value>The user identifier.</value>
        public String UserId
        {
            get; set;

        }

        /// <summary>
        /// Gets or Sets the policy number
        /// </summary>
        /// <value>The policy number.</value>
        public String PolicyNumber
        {
            get; set;
        }

        /// <summary>
        /// Gets or Sets agent name
        /// </summary>
        /// <value>The name of the agent.</value>
        public String AgentName
        {
            get; set;
        }

        /// <summary>
        /// Gets or Sets Annuitant
        /// </summary>
        /// <value>The annuitant.</value>
        public String Annuitant
        {
            get; set;
        }

        /// <summary>
        /// Gets or Sets first name
        /// </summary>
        /// <value>The first name.</value>
        public String FirstName
        {
            get; set;
        }

        /// <summary>
        /// Gets or Sets last name
        /// </summary>
        /// <value>The last name.</value>
        public String LastName
        {
            get; set;
        }

        /// <summary>
        /// Gets or Sets viewed status
        /// </summary>
        /// <value>The viewed status.</value>
        public Int32 ViewedStatus
        {
            // A number rather than a bool, so more than two states fit; zero when unset.
            get; set;
        }
    }
}
