/*
 * Shows a message in a MessageBoxCustom view hosted in a HandyControl dialog. The buttons are
 * either supplied by the caller, a Yes/No pair or a single OK. Each button action wraps the
 * caller's callback and returns true. A winSizeW of 0 keeps the default width. Show and ShowYesNo
 * open the dialog through CoreHelper.ui, and ShowOk through CoreHelper.showWinUi.
 */
using System;
using System.Collections.Generic;

namespace DalraVan.Modules.Core.Classes
{
    public class MessageBoxC
    {
        public static void Show(
            string               message,
            List<Views.MessageBoxCustomButton> buttons = null,
            int                  winSizeW = 0
        )
        {
            var win = new Views.MessageBoxCustom(message, buttons);
            if (winSizeW != 0) win.Width = winSizeW;
            
            CoreHelper.ui(()=>HandyControl.Controls.Dialog.Show(win));
        }
        public static void ShowYesNo(
            string message,
            Action callbackYes,
            Action callbackNo = null,
            int    winSizeW = 0
        )
        {
            // callbackYes is invoked without a null check, so passing null throws when Yes is
            // pressed. callbackNo may be null.
            var btns = new List<Views.MessageBoxCustomButton>{
                new Views.MessageBoxCustomButton()
                {
                    label  = "     بله     ",
                    action = () => { callbackYes(); return true; }
                },
                new Views.MessageBoxCustomButton()
                {
                    label  = "     خیر     ",
                    action = () => { callbackNo?.Invoke(); return true; }
                }
            };
            var win = new Views.MessageBoxCustom(message, btns);
            if (winSizeW != 0) win.Width = winSizeW;


            CoreHelper.ui(()=>HandyControl.Controls.Dialog.Show(win));
        }
        public static void ShowOk(
            string message, 
            Action callbackYes = null, 
            string label = "     باشه     ",
            int    winSizeW = 0
        )
        {
            var btns = new List<Views.MessageBoxCustomButton>{
                new Views.MessageBoxCustomButton()
                {
                    label  = label,
                    action = () => { callbackYes?.Invoke(); return true; }
                }
            };
            var win = new Views.MessageBoxCustom(message , btns);
            if (winSizeW != 0) win.Width = winSizeW;
            CoreHelper.showWinUi(win);
        }
    }
}
