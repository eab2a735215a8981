namespace DALRARA.SwitchBlade.ComscoreCMF
{
    public class ComscoreCMFMapper : IComscoreCMFMapper
    {
        public string ApplicationID => "com.cyvetro.slugthree";

        public string NameOfProject => "Slugterra: Guardian Force";
    }
}
