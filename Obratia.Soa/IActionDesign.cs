/*
 * Design-time contract for an action. It reports which monikers, items and conditions the action
 * expects, provides, creates or deletes, and lets callers supply the monikers and items available.
 * It can also validate itself and return a text summary.
 */
namespace Obratia.Soa {
    using System.Collections.Generic;
    using Obratia.Soa.Vocabulary;

    public interface IActionDesign {
        ContentDisposition[] SupportedDispositions { get; }
        List<Moniker> MonikersAvailable { get; set; }
        IEnumerable<Moniker> GetMonikersExpected();
        IEnumerable<Moniker> GetMonikersProvided();
        List<Item> ItemsAvailable { get; set; }
        IEnumerable<Item> GetItemsExpected();
        IEnumerable<Item> GetItemsCreated();
        IEnumerable<Item> GetItemsDeleted();
        void SimpleModeAdjust(Dictionary<Item, string> versions);
        void UpdateConditionsExpected();
        Condition[] ConditionsExpected { get; }
        IEnumerable<Condition> GetConditionsGenerated();
        bool Validate();
        string GetSummary();
    }
}
