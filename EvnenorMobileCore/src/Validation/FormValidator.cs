using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Evnenor.MobileCore.Validation
{
    /// <summary>
    /// Checks form fields against the rules set with RuleFor and gathers the messages of the
    /// rules that fail.
    /// </summary>
    public class FormValidator
    {
        readonly List<RuleBuilder> _rules = new List<RuleBuilder>();
        readonly List<string> _errors = new List<string>();

        public bool IsValid => _errors.Count == 0;

        public RuleBuilder RuleFor(View element)
        {
            var builder = new RuleBuilder(element);
            _rules.Add(builder);
            return builder;
        }

        public bool Validate()
        {
            _errors.Clear();
            _errors.AddRange(_rules.SelectMany(rule => rule.Check()));
            return IsValid;
        }

        public string GetFormattedErrorMessage()
        {
            return string.Join("\n", _errors);
        }
    }

    /// <summary>
    /// The rules of one field.
    /// </summary>
    public class RuleBuilder
    {
        static readonly Regex s_Email = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");

        readonly View _element;
        readonly List<KeyValuePair<System.Func<bool>, string>> _rules = new List<KeyValuePair<System.Func<bool>, string>>();

        internal RuleBuilder(View element)
        {
            _element = element;
        }

        /// <summary>
        /// A text that is filled in must be an e-mail address; an empty one passes.
        /// </summary>
        public RuleBuilder EmailAddress(string message)
        {
            _rules.Add(new KeyValuePair<System.Func<bool>, string>(() => string.IsNullOrWhiteSpace(Text) || s_Email.IsMatch(Text.Trim()), message));
            return this;
        }

        /// <summary>
        /// A text must be filled in; a picker must be past its placeholder at index 0.
        /// </summary>
        public RuleBuilder Required(string messageFormat, string fieldName)
        {
            _rules.Add(new KeyValuePair<System.Func<bool>, string>(() => _element is Picker picker ? picker.SelectedIndex > 0 : !string.IsNullOrWhiteSpace(Text),
                string.Format(messageFormat, fieldName)));
            return this;
        }

        string Text => (_element as InputView)?.Text;

        internal IEnumerable<string> Check()
        {
            return _rules.Where(rule => !rule.Key()).Select(rule => rule.Value).ToList();
        }
    }
}
