/*
 * Base for rules that judge a parsed save as deprecated; toJson copies the subclass's properties
 * into a new JSON object.
 */
using Newtonsoft.Json.Linq;
using Quantum.Core.Data;
using Quantum.Core.Data.Extensions;

namespace Quantum.Seed.Modules.SaveLoad {
    public abstract class DeprecationConfig : IDeprecationConfig, IData {
        public abstract bool isDeprecated(JObject _saveData);

        public JObject toJson() => DataExtension.fillAttributesFromProperties(new JObject(), this);
    }
}
