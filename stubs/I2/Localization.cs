// Stand-in for I2 Localization (I2.Loc; the real package is not on this machine): the terms come from one plain
// file the game ships, Resources/I2Terms (tab-separated: a header line "Term" and the language codes, then a term
// and its text in each language per line), and are answered for the current language.
// Localize puts its term's text on the text component beside it, with the {[NAME]} parameters of the
// LocalizationParamsManager beside it filled in, and again whenever the language changes.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        const string kTermsResource = "I2Terms";

        static Dictionary<string, string[]> _terms;
        static List<string> _languageCodes;
        static int _languageIndex;

        /// <summary>Raised when the language changes, so every shown Localize updates.</summary>
        internal static event Action OnLocalizeEvent;

        /// <summary>The code of the language terms are answered in ("en", "ru", ...); the file's first language
        /// until set. A code the file has no column for leaves the language as it was.</summary>
        public static string CurrentLanguageCode
        {
            get { LoadTerms(); return _languageCodes[_languageIndex]; }
            set
            {
                LoadTerms();
                int index = _languageCodes.IndexOf(value);
                if (index < 0 || index == _languageIndex) return;
                _languageIndex = index;
                OnLocalizeEvent?.Invoke();
            }
        }

        /// <summary>The term's text in the current language, or null for a term the file does not have.</summary>
        public static string GetTranslation(string Term)
        {
            LoadTerms();
            string[] texts;
            if (Term == null || !_terms.TryGetValue(Term, out texts)) return null;
            return texts[_languageIndex];
        }

        static void LoadTerms()
        {
            if (_terms != null) return;
            var termsFile = (TextAsset)Resources.Load(kTermsResource);
            string[] lines = termsFile.text.Replace("\r", "").Split('\n');
            _languageCodes = new List<string>(lines[0].Split('\t'));
            _languageCodes.RemoveAt(0);
            _terms = new Dictionary<string, string[]>();
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Length == 0) continue;
                string[] cells = lines[i].Split('\t');
                var texts = new string[_languageCodes.Count];
                for (int l = 0; l < texts.Length; l++) texts[l] = cells[l + 1];
                _terms[cells[0]] = texts;
            }
        }
    }

    /// <summary>Shows a term on the text component of its GameObject (Text, TextMesh, TextMeshPro, ...).</summary>
    public class Localize : MonoBehaviour
    {
        [SerializeField] string mTerm;

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        /// <summary>Writes the term's text, parameters filled in; a term the file lacks leaves the text as it is.</summary>
        public void OnLocalize()
        {
            if (string.IsNullOrEmpty(mTerm)) return;
            string text = LocalizationManager.GetTranslation(mTerm);
            if (text == null) return;
            foreach (var paramsManager in GetComponents<LocalizationParamsManager>()) text = paramsManager.ApplyParameters(text);
            foreach (var component in GetComponents<Component>())
            {
                if (component is Localize || component is LocalizationParamsManager) continue;
                PropertyInfo textProperty = component.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                if (textProperty != null && textProperty.PropertyType == typeof(string) && textProperty.CanWrite)
                {
                    textProperty.SetValue(component, text);
                    return;
                }
            }
        }
    }

    /// <summary>Values for the {[NAME]} parameters in the text of the Localize beside it.</summary>
    public class LocalizationParamsManager : MonoBehaviour
    {
        [Serializable]
        public struct ParamValue
        {
            public string Name;
            public string Value;
        }

        public List<ParamValue> _Params = new List<ParamValue>();

        public void SetParameterValue(string paramName, string paramValue, bool localize = true)
        {
            _Params.RemoveAll(p => p.Name == paramName);
            _Params.Add(new ParamValue { Name = paramName, Value = paramValue });
            if (!localize) return;
            var localizeComponent = GetComponent<Localize>();
            if (localizeComponent != null) localizeComponent.OnLocalize();
        }

        internal string ApplyParameters(string text)
        {
            foreach (var param in _Params) text = text.Replace("{[" + param.Name + "]}", param.Value);
            return text;
        }
    }
}
