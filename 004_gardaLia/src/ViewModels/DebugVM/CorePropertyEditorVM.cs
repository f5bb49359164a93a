/*
 * Builds a categorised, editable list of engine settings by reflecting over the public static
 * fields of the property manager. Each field whose type derives from the core property type
 * becomes a typed property view model. These are grouped by category name, and sorted by category
 * and then by property name. While alive, the editor also keeps the conference manager's secure
 * call mode in step with its property; Dispose undoes that subscription and disposes every
 * property view model.
 */
using Common.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace gardaLia.ViewModels.DebugVM
{
    /// <summary>
    /// A view model that lists the CoreProperties of the PropertyManager by category
    /// </summary>
    public class CorePropertyEditorVM : ViewModelBase
    {
        private ViewModelCollection<CorePropertyCategoryVM> _categories;
        public CorePropertyEditorVM() : base()
        {
            // A field typed exactly as the core property base is excluded, because IsSubclassOf is
            // false for the type itself. A field holding an unsupported subtype makes GetVM throw
            // NotSupportedException, and the constructor then fails.
            IEnumerable<CorePropertyVM> flattenedProperties = typeof(Engine.PropertyManager).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.FieldType.IsSubclassOf(typeof(Engine.CoreProperty)))
                .Select(p => new
                {
                    p,
                    isReadOnly = p.GetCustomAttributes(typeof(ReadOnlyAttribute), true)
                                .Cast<ReadOnlyAttribute>()
                                .Where(att => att.IsReadOnly)
                                .Count() > 0
                })
                .Select(a => new
                {
                    a,
                    category = a.p.GetCustomAttributes(typeof(CategoryAttribute), true)
                          .Cast<CategoryAttribute>()
                          .Select(att => att.Category)
                          .FirstOrDefault() ?? " Uncategorized" // Pad to get it to the top of the list
                })
                .Select(a => new
                {
                    Property = a.a.p.GetValue(null) as Engine.CoreProperty,
                    IsReadOnly = a.a.isReadOnly,
                    Category = a.category
                })
                .Select(p => CorePropertyVM.GetVM(p.Property, p.Category, p.IsReadOnly));
            Categories = new ViewModelCollection<CorePropertyCategoryVM>(
                flattenedProperties.GroupBy(p => p.Category)
                .OrderBy(x => x.Key)
                .Select(x => new CorePropertyCategoryVM()
                {
                    Description = x.Key,
                    Properties = new ViewModelCollection<CorePropertyVM>(x.OrderBy(p => p.Name))
                }));

            // This is detached in Dispose; without that, the static property keeps this editor
            // alive through the handler.
            Engine.PropertyManager.SecureCallMode.PropertyChanged += OnSecureCallModeChanged;
        }

        public ViewModelCollection<CorePropertyCategoryVM> Categories
        {
            get { return _categories; }
            set
            {
                if (_categories != value)
                {
                    _categories = value;
                    OnPropertyChanged("Categories");
                }
            }
        }

        private void OnSecureCallModeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reads the property's current value rather than anything in the event arguments, so
            // any change notification from the property re-sends the mode.
            Engine.ConferenceManager.SetSecureCallMode(Engine.PropertyManager.SecureCallMode.Value);
        }

        public override void Dispose()
        {
            Engine.PropertyManager.SecureCallMode.PropertyChanged -= OnSecureCallModeChanged;
            // Each property view model detaches from its engine property in its own Dispose.
            foreach (var cat in Categories)
            {
                foreach (var prop in cat.Properties)
                {
                    prop.Dispose();
                }
            }
        }
    }
}
