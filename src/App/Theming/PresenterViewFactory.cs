/*
 * Maps presenter types to delegates that build their forms. For game parameters, the delegate
 * picks one of two layouts by how close the primary screen's working-area aspect ratio is to each
 * layout's ratio, then calls the chosen creator with the presenter. RegisterViewFactories adds a
 * multi-game entry for GameParametersPresenter, a type Factories already holds, so the result
 * depends on ViewFactory's Add.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Base;
using App.Presentation;

#endregion


namespace App.Theming {
  internal static class PresenterViewFactory {

    public static void RegisterViewFactories() {
      Factories.Add(typeof(GameParametersPresenter), presenter => PickForScreen<PresenterCreator>(
          new KeyValuePair<double, PresenterCreator>(1.2765957446808511, p => new GameParametersMultiGameForm1x1((GameParametersPresenter)presenter)),
          new KeyValuePair<double, PresenterCreator>(0.8955223880597015, p => new GameParametersMultiGameForm((GameParametersPresenter)presenter)))(presenter));
    }

    public static T PickForScreen<T>(params KeyValuePair<double, T>[] choices) {
      return PickForAspect(Screen.PrimaryScreen.WorkingArea.Size, choices);
    }

    /// <summary>
    /// The menu height and two border heights are taken off the height before the ratio is
    /// computed. Example: a 1024x768 area with a 20 px menu and 1 px borders gives 1024/746 ≈
    /// 1.373. That is nearer 1.2766 (distance 0.096) than 0.8955 (distance 0.477). On a tie the
    /// earlier choice is kept, and an empty list yields default(T).
    /// </summary>
    public static T PickForAspect<T>(Size area, IEnumerable<KeyValuePair<double, T>> choices) {
      var usableHeight = area.Height - SystemInformation.MenuHeight - SystemInformation.BorderSize.Height * 2;
      var aspect = (double)area.Width / usableHeight;
      var bestDistance = double.MaxValue;
      var best = default(T);
      foreach(var choice in choices) {
        var distance = Math.Abs(choice.Key - aspect);
        if(distance < bestDistance) {
          bestDistance = distance;
          best = choice.Value;
        }
      }
      return best;
    }

    public static readonly ViewFactory Factories = new ViewFactory() {
      {typeof(BoardPresenter),presenter => new GameForm((BoardPresenter)presenter)},
      {typeof(GameParametersPresenter),presenter => PickForScreen<PresenterCreator>(
          new KeyValuePair<double, PresenterCreator>(1.2765957446808511, p => new GameParametersForm1x1((GameParametersPresenter)presenter)),
          new KeyValuePair<double, PresenterCreator>(0.8955223880597015, p => new GameParametersForm((GameParametersPresenter)presenter)))(presenter)},
      {typeof(SettingsPresenter),presenter => new SettingsForm((SettingsPresenter)presenter)},
      {typeof(AboutPresenter),presenter => new AboutForm((AboutPresenter)presenter)},
      {typeof(TrialInfo),presenter => new TrialRegistrationForm((TrialInfo)presenter)},
    };
  }
}
