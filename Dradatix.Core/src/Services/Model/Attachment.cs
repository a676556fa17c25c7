namespace Dradatix.Core.Services.Model
{
    #region using Directives

    using System;
    using Util;

    #endregion

    /// <summary>
    ///   Attachment is the description of a file which has been added to the Standard Business Document message returned from Lodge.
    ///   It contains metadata about the attachment as well as the actual attachment data.
    /// </summary>
    public class Attachment : ModelBase
    {
        #region Properties

        /// <summary>
        /// Header metadata and body data for one attachment; properties read and write straight
        /// through to these two objects.
        /// </summary>
        public AttachmentType AttachmentSBDH { get; private set; }
        public AttachmentInstanceType AttachmentInstance { get; private set; }

        /// <summary>
        ///   Gets or sets FileName.
        /// </summary>
        public string FileName
        {
            get { return AttachmentSBDH.MessageAttachmentFileNameText; }

            set
            {
                if (value == AttachmentSBDH.MessageAttachmentFileNameText)
                {
                    return;
                }
                AttachmentSBDH.MessageAttachmentFileNameText = value;
                OnPropertyChanged("FileName");
            }
        }

        /// <summary>
        ///   Gets or sets Description.
        /// </summary>
        public string Description
        {
            get { return AttachmentSBDH.MessageAttachmentDescriptionText; }

            set
            {
                if (value == AttachmentSBDH.MessageAttachmentDescriptionText)
                {
                    return;
                }
                AttachmentSBDH.MessageAttachmentDescriptionText = value;

                OnPropertyChanged("Description");
            }
        }
        
        /// <summary>
        ///   Gets or sets SequenceNumber.
        /// </summary>
        public string SequenceNumber
        {
            get { return AttachmentSBDH.MessageAttachmentSequenceNumber; }

            //  Sequence numbers for attachments should be setable for simplify the use of the SDK.
            internal set
            {
                // Keeps header and body sequence numbers equal, since the reply pairs them on this
                // value.
                if (value == AttachmentSBDH.MessageAttachmentSequenceNumber)
                {
                    return;
                }
                AttachmentSBDH.MessageAttachmentSequenceNumber = value;
                AttachmentInstance.MessageAttachmentSequenceNumber = value;

                OnPropertyChanged("SequenceNumber");
            }
        }

        /// <summary>
        ///   Gets or sets ContentType.
        /// </summary>
        public string ContentType
        {
            // Throws NullReferenceException when the instance has no binary object, which the
            // hydrating constructor does not create.
            get { return AttachmentInstance.MessageAttachmentInstanceBinaryObject.contentType; }

            set
            {
                if (value == AttachmentInstance.MessageAttachmentInstanceBinaryObject.contentType)
                {
                    return;
                }
                AttachmentInstance.MessageAttachmentInstanceBinaryObject.contentType = value;

                OnPropertyChanged("ContentType");
            }
        }

        /// <summary>
        ///   Gets the file contents.
        /// </summary>
        public byte[] FileContents
        {
            get
            {
                // ReSharper disable PossibleNullReferenceException
                return AttachmentInstance.MessageAttachmentInstanceBinaryObject.Value;
                // ReSharper restore PossibleNullReferenceException
            }

            private set
            {
                // Compares references, so an equal but separate array is still written and still
                // raises a change.
                if (value == AttachmentInstance.MessageAttachmentInstanceBinaryObject.Value)
                {
                    return;
                }
                AttachmentInstance.MessageAttachmentInstanceBinaryObject.Value = value;

                OnPropertyChanged("FileContents");
            }
        }
        #endregion

        /// <summary>
        /// Legacy constructor has no SBRH containing attachment metadata.
        /// </summary>
        /// <param name="fileContents"></param>
        /// <exception cref="ArgumentNullException">If attachment is required fileContents must not be null.</exception>
        public Attachment(byte []fileContents) : this(new AttachmentType(), new AttachmentInstanceType())
        {
            // The binary object must exist before FileContents and ContentType, which both write
            // through it.
            if (fileContents == null)
                throw new ArgumentNullException("fileContents");

            AttachmentInstance.MessageAttachmentInstanceBinaryObject = new MessageAttachmentInstanceBinaryObjectType();
            DisplayName = "Unknown";
            FileContents = fileContents;
            ContentType = Dradatix.Core.Util.File.Instance.DefaultContentType;
            
        }

        public Attachment(byte[] fileContents, string fileName, string description) : this(new AttachmentType(), new AttachmentInstanceType())
        {
            if (fileContents == null)
                throw new ArgumentNullException("fileContents");

            AttachmentInstance.MessageAttachmentInstanceBinaryObject = new MessageAttachmentInstanceBinaryObjectType();

            
            if (!String.IsNullOrEmpty(fileName))
            {
                // Keeps only the part after the last backslash, so "C:\\a\\b.pdf" becomes "b.pdf".
                // The content type still comes from the full name, and DisplayName keeps the full
                // path.
                FileName = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                ContentType = Dradatix.Core.Util.File.Instance.GetContentType(fileName);
                DisplayName = fileName;
            }

            else
            {
                ContentType = Dradatix.Core.Util.File.Instance.DefaultContentType;
                DisplayName = "Unknown";
            }


            //  Content type for the file must always have a value so set the default.
  
            if (!String.IsNullOrEmpty(description))
            {
                Description = description;
            }

            FileContents = fileContents;
        }

        /// <summary>
        /// Constructor used when hydrating from  AttachmentType in SBDH.
        /// </summary>
        /// <param name="attachment"></param>
        /// <param name="attachmentInstance"></param>
        public Attachment(AttachmentType attachment, AttachmentInstanceType attachmentInstance)
        {
            if (attachment == null)
                throw new ArgumentNullException("attachment");

            if (attachmentInstance == null)
                throw new ArgumentNullException("attachmentInstance");

            AttachmentSBDH = attachment;
            AttachmentInstance = attachmentInstance;

            // Example: sequence "1", description "Notes" and file "n.txt" give "1 Notes (n.txt)".
            DisplayName = attachment.MessageAttachmentSequenceNumber + " " + attachment.MessageAttachmentDescriptionText + " (" + attachment.MessageAttachmentFileNameText + ")";
        }

        #region Public Methods

        public void SetContentTypeFromExtension(String extension)
        {
            // Prefixes "*." so "pdf" is looked up as "*.pdf".
            this.ContentType = Dradatix.Core.Util.File.Instance.GetContentType("*." + extension);
            
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets ContentType based on file extension in FileName.
        /// </summary>
        private void setContentTypeFromFilename()
        {
            this.ContentType =  Dradatix.Core.Util.File.Instance.GetContentType(FileName);
        }
        #endregion
    }
}
