// Stand-in for the Grial UI kit: BoolMemberTemplateSelector, picks a template by a bool member of the item.
using System.Reflection;
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    /// <summary>
    /// Gives TrueDataTemplate when the item's public property or field named MemberName is a bool
    /// that is true, else FalseDataTemplate (also for a null item or a missing or non-bool member).
    /// </summary>
    public class BoolMemberTemplateSelector : DataTemplateSelector
    {
        public string MemberName { get; set; }

        public DataTemplate TrueDataTemplate { get; set; }

        public DataTemplate FalseDataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return ReadMember(item) ? TrueDataTemplate : FalseDataTemplate;
        }

        bool ReadMember(object item)
        {
            if (item == null || string.IsNullOrEmpty(MemberName))
            {
                return false;
            }

            object value = null;
            PropertyInfo property = item.GetType().GetRuntimeProperty(MemberName);
            if (property != null && property.GetMethod != null && property.GetIndexParameters().Length == 0)
            {
                value = property.GetValue(item);
            }
            else
            {
                FieldInfo field = item.GetType().GetRuntimeField(MemberName);
                if (field != null)
                {
                    value = field.GetValue(item);
                }
            }

            return value is bool flag && flag;
        }
    }
}
