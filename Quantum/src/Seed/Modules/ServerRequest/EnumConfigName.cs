/*
 * Holds five shared string keys as static fields, each a lowercase underscore identifier for AI
 * consultant and valuator settings, inbox data or bidding data.
 */
namespace Quantum.Seed.Modules.ServerRequest {
    public class EnumConfigName {

        public static string ConsultantBehavior         = "ai_consultant_behavior";
        public static string ValuatorFormula            = "ai_valuator_formula";
        public static string ValuatorBehavior           = "ai_valuator_behavior";
        public static string InboxDatas                 = "inbox_datas";
        public static string BiddingDatas               = "bidding_datas";
    }
}
