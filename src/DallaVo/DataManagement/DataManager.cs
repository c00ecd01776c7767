using DallaVo.Localisation;

namespace DallaVo.DataManagement
{
    /// <summary>
    /// Manager for application data and texts.
    /// </summary>
    public class DataManager : Manager
    {
        /// <summary>
        /// The text for the localisation key; an unknown key comes back as itself.
        /// </summary>
        public string ConvertLocalisationText(string localisationKey)
        {
            return LocalisationHelper.GetText(localisationKey);
        }
    }
}
