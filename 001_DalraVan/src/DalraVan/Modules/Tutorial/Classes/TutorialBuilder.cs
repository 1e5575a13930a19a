/*
 * Static helpers that wrap list creation and the TutorialStep and TutorialGuide constructors, so
 * tutorial content can be written as nested calls: steps go into a list, and the list goes into a
 * guide.
 */
using DalraVan.Modules.Tutorial.Model;
using System.Collections.Generic;

namespace DalraVan.Modules.Tutorial.Classes;

public static class TutorialBuilder
{
    public static List<TutorialStep> list(params TutorialStep[] items)
        => new(items);

    /// <summary>
    /// Optional arguments default to null or false and pass to the constructor in this same order.
    /// </summary>
    public static TutorialStep step(
        string title,
        string text,
        string target = null,
        string prepareTarget = null,
        string prepareValue = null,
        string openTarget = null,
        bool closeTop = false)
        => new(title, text, target, prepareTarget, prepareValue, openTarget, closeTop);

    public static List<TutorialGuide> guides(params TutorialGuide[] items)
        => new(items);

    public static TutorialGuide guide(
        string key,
        string title,
        string description,
        List<TutorialStep> steps)
        => new(key, title, description, steps);

    /// <summary>
    /// Returns a one-guide list with key "main" and a null description.
    /// </summary>
    public static List<TutorialGuide> single(string title, List<TutorialStep> steps)
        => guides(guide("main", title, null, steps));
}
