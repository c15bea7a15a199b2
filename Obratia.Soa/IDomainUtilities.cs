namespace Obratia.Soa {
    using Obratia.Soa.Vocabulary;

    /// <summary>
    /// Looks up a vocabulary Media definition by its name.
    /// </summary>
    public interface IDomainUtilities {
        Vocabulary.Media GetMedia(string name);
    }
}
