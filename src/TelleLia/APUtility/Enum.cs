/*
 * Holds the numeric enums for courts, rulings, professions, genders, profile types and
 * registration types, plus helpers that turn their numbers into display names. It also holds
 * message templates whose @Type placeholder callers fill with Replace, giving for example "GSTIN
 * not found."
 */
namespace APUtility.Enum
{
    public class Constants
    {
        public enum CourtName { SupremeCourt = 1, HighCourt = 2, Tribunal = 3, AuthorityForAdvanceRuling = 4 }
        public enum InFavourOf { Assessee = 1, Revenue = 2, Partly = 3 }
        public enum ProfessionType { CharteredAccountant = 1, Advocate = 2, CompanySecretary = 3, TaxConsultant = 4, Other = 5 }
        public enum Gender { Male = 1, Female = 2, Other = 3 }
        public enum ProfileType { Individual = 1, Business = 2, Professional = 3 }
        public enum RegistrationType { Admin = 1, User = 2 }
    }

    public class EnumToClass
    {
        public int? Value { get; set; }
        public string Name { get; set; }
    }

    public static class EnumToName
    {
        public static string GetProfessionTypeName(int value)
        {
            // Only the three two-word professions get spaced names. 2 gives "Advocate" and 5 gives
            // "Other" through ToString, and a number with no member, such as 9, comes back as "9".
            switch ((Constants.ProfessionType)value)
            {
                case Constants.ProfessionType.CharteredAccountant: return "Chartered Accountant";
                case Constants.ProfessionType.CompanySecretary: return "Company Secretary";
                case Constants.ProfessionType.TaxConsultant: return "Tax Consultant";
                default: return ((Constants.ProfessionType)value).ToString();
            }
        }

        public static string GetRegistrationTypeName(int value)
        {
            // 1 gives "Admin" and 2 gives "User"; any other number is returned as its digits.
            return ((Constants.RegistrationType)value).ToString();
        }
    }
}

namespace APUtility.StaticMessages
{
    public static class Messages
    {
        public const string PleaseEnterMessage = "Please enter @Type.";
        public const string DataNotFound = "@Type not found.";
        public const string DataUpdated = "@Type updated successfully.";
        public const string SomethingWentWrong = "Something went wrong with @Type.";
    }
}
