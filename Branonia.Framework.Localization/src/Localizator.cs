/*
 * Translates keys through one shared Localizator and provides component-model category,
 * description and display-name attributes that pass the translated text to their base while
 * keeping the key in KeyValue. A key without a translation comes back unchanged and is recorded
 * once in the untranslated set.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Branonia.Framework.Localization {
    public class Localizator {
        private Dictionary<string, string> _localized = new Dictionary<string, string>();
        private Dictionary<string, string> _nonLocalized = new Dictionary<string, string>();

        public Localizator() {
        }
        /// <summary>
        /// A null value makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public string Localize(string value) {
            if (_localized.ContainsKey(value)) {
                return _localized[value];
            } else {
                // The check keeps Add from throwing on a key that is already recorded.
                if (!_nonLocalized.ContainsKey(value)) {
                    _nonLocalized.Add(value, null);
                }
                return value;
            }
        }
        public static Localizator Instance = new Localizator();
    }
    public class PropertyEditorCategoryAttribute : CategoryAttribute {
        public static PropertyEditorCategoryAttribute Create(string value){
            return new PropertyEditorCategoryAttribute(value);
        }
        public string KeyValue;
        /// <summary>
        /// Translation happens when the attribute is constructed, so KeyValue holds the
        /// untranslated key.
        /// </summary>
        public PropertyEditorCategoryAttribute(string value) : base(Localizator.Instance.Localize(value)) {
            KeyValue = value;
        }
    }
    public class PropertyEditorDescriptionAttribute : DescriptionAttribute {
        public string KeyValue;
        public PropertyEditorDescriptionAttribute(string value) : base(Localizator.Instance.Localize(value)) {
            KeyValue = value;
        }
    }
    public class PropertyEditorDisplayNameAttribute : DisplayNameAttribute {
        public string KeyValue;
        public PropertyEditorDisplayNameAttribute(string value) : base(Localizator.Instance.Localize(value)) {
            KeyValue = value;
        }
	}
}
