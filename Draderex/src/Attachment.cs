/*
 * Describes a file attached to another record by its id, type, name and content object, and can
 * make a copy of itself.
 */
using System.Resources;
namespace Draderex {
public class Attachment {
    public string IDAttachment { get; set; }
    public string IDRelatedTo { get; set; }
    public string FileType { get; set; }
    public string FileName { get; set; }
    public object Attachemnt { get; set; }

    /// <summary>
    /// The content reference is copied, not the object it points to, so both attachments share it;
    /// the catch returns null.
    /// </summary>
    public Attachment Clone()
        {
        try {
            return new Attachment
                {
                IDAttachment = this.IDAttachment,
                IDRelatedTo = this.IDRelatedTo,
                FileType = this.FileType,
                FileName = this.FileName,
                Attachemnt = this.Attachemnt
                };
            } catch {
            return null;
            }
        }
    }



}
