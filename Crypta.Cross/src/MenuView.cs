/*
 * Shows a menu page titled Menu with the given command buttons.
 */
using System.Collections.Generic;
using Pelnevik.Cross.UI;

namespace Crypta.Cross
{
	class MenuView : GMenuView<MenuViewModel>
	{
		public MenuView(MenuViewModel viewModel, List<GCommandButton> buttons) : base("Menu", viewModel, buttons)
		{
		}
	}
}
