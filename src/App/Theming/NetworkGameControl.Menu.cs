/*
 * Builds the game window's menu bar from a BoardPresenter: it first makes one entry per culture in
 * presenter.Languages, then nests the File, Game, Board, Settings, Language and About entries,
 * handing each the presenter's matching command. The Board entries also receive the presenter and
 * a property name given as a plain string, so renaming one of those presenter properties does not
 * update these strings.
 */
using System.Collections.Generic;
using System.Globalization;
using App.Base;
using App.Controls;
using App.Presentation;
using Common.Dialogs;

namespace App.Theming
{
    internal partial class NetworkGameControl
    {
        /// <summary>
        /// The main menu of the game window, each item bound to the presenter's command and the
        /// board options to its flags.
        /// </summary>
        public static MenuBar CreateMenu(BoardPresenter presenter)
        {
            List<MenuCommand> languages = new List<MenuCommand>();
            // Language entries keep the order in which presenter.Languages yields them; with no
            // languages the Language submenu gets an empty list.
            foreach (CultureInfo language in presenter.Languages)
            {
                // Each culture is labelled with its NativeName and gets its own command from
                // CreateLanguageCommand.
                languages.Add(new MenuCommand(language.NativeName, presenter.CreateLanguageCommand(language)));
            }
            // Exit is the only item not bound to a presenter command: it is a RelayCommand over
            // ExitCommand.Instance.Refresh, with null as its second argument.
            return new MenuBar(
                new MenuCommand(StringResources.GameFormFile,
                    new MenuCommand(StringResources.GameFormNewGame, presenter.NewGameCommand),
                    new MenuCommand(StringResources.GameFormOpenGame, presenter.OpenGameCommand),
                    new MenuCommand(StringResources.GameFormSaveGame, presenter.SaveGameCommand),
                    new MenuCommand(StringResources.GameFormExit, new RelayCommand(ExitCommand.Instance.Refresh, null))),
                new MenuCommand(StringResources.GameFormGame,
                    new MenuCommand(StringResources.GameFormUndo, presenter.UndoCommand),
                    new MenuCommand(StringResources.GameFormHint, presenter.RequestHintCommand),
                    new MenuCommand(StringResources.GameFormOfferDraw, presenter.OfferDrawCommand)),
                new MenuCommand(StringResources.GameFormBoard,
                    new MenuCommand(StringResources.GameFormRotateBoard, presenter.RotateBoardCommand, presenter, "IsRotated"),
                    new MenuCommand(StringResources.GameFormShowLastMove, presenter.ShowLastMoveCommand, presenter, "ShowLastMove"),
                    new MenuCommand(StringResources.GameFormShowPossibleMoves, presenter.ShowPossibleMovesCommand, presenter, "ShowPossibleMoves"),
                    new MenuCommand(StringResources.GameFormShowTicks, presenter.ShowTicksCommand, presenter, "ShowTicks"),
                    new MenuCommand(StringResources.GameFormSounds, presenter.SoundsCommand, presenter, "Sounds")),
                new MenuCommand(StringResources.GameFormSettings, presenter.SettingsCommand),
                new MenuCommand(StringResources.GameFormLanguage, languages),
                new MenuCommand(StringResources.GameFormAbout, presenter.AboutCommand));
        }
    }
}
