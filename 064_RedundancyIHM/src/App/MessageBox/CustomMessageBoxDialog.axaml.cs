/*
 * Shows a message dialog window with a caption, a message, one of four button sets and a result
 * that records which button closed it. Each constructor first loads the markup and binds the
 * window to itself, so the markup's bindings read Caption and Message through the property-change
 * notifications raised here. Every button handler stores a result and then calls CloseWindow. Two
 * flags shared with the key handlers let a key press delay the close until that key is released.
 * Callers read GetResult once the window has closed.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Themes.Fluent;
using ConfigSuite.Internationalization;
using RedundancyIHM.Avalonia.Dialogs;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace App.MessageBox
{
    /// <summary>
    /// MessageBoxDialog
    /// </summary>
    internal partial class MessageBoxDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Typed as object but only ever assigned strings through Message, so the casts in the
        /// getter and setter always see a string or null.
        /// </summary>
        private object? message;
        /// <summary>
        /// Keeps the enum's default (zero) value unless a button handler sets it, for example when
        /// the window is closed by some means other than a button.
        /// </summary>
        private CustomMessageBoxResult dialogResult;

        /// <summary>
        /// 标题
        /// </summary>
        public string? Caption
        {
            // Stored directly in Window.Title. Unlike Message, the setter raises a change
            // notification even when the value is the same.
            get => Title;
            set
            {
                Title = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// 消息
        /// </summary>

        public string? Message
        {
            get => (string?)message;
            set
            {
                // Notifies only on a real change, so setting the same text twice raises no second
                // event.
                if ((string?)message != value)
                {
                    message = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// 显示结果
        /// </summary>
        public CustomMessageBoxResult GetResult()
        {
            return dialogResult;
        }

        /// <summary>
        /// 设置显示结果
        /// </summary>
        /// <param name="result">结果</param>
        public void SetResult(CustomMessageBoxResult result)
        {
            dialogResult = result;
        }

        /// <summary>
        /// InitializeComponent has to run before any named control such as MessageImage or OkButton
        /// is used, so every constructor calls this first.
        /// </summary>
        public void BindDataContext(StyledElement obj) {
            InitializeComponent();
            this.DataContext = obj;
        }
        /// <summary>
        /// 显示自定义信息对话框
        /// </summary>
        /// <param name="message">消息</param>
        public MessageBoxDialog(String message)
        {
            // The single-argument form uses a fixed caption and an OK button only, and leaves
            // MessageImage as the markup sets it.
            this.BindDataContext(this);
            this.Message = message;
            Caption = "Control Station";
            this.ConfigureButtons(CustomMessageBoxButton.OK);
        }
        /// <summary>
        /// 显示自定义信息对话框
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="caption">标题</param>
        public MessageBoxDialog(String message,String caption)
        {
            this.BindDataContext(this);
            this.DataContext = this;
            Message = message;
            Caption = caption;
            // No icon is given in this form, so the image area is hidden.
            this.MessageImage.IsVisible = false;
            ConfigureButtons(CustomMessageBoxButton.OK);
        }
        /// <summary>
        /// 显示自定义信息对话框
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="caption">标题</param>
        /// <param name="button">自定义按钮</param>
        public MessageBoxDialog(String message, String caption, CustomMessageBoxButton button)
        {
            this.BindDataContext(this);
            Message = message;
            Caption = caption;
            this.MessageImage.IsVisible = false;
            this.ConfigureButtons(button);
        }
        /// <summary>
        /// 显示自定义信息对话框
        /// </summary>
        /// <param name="message">消息</param>
        /// <param name="caption">标题</param>
        /// <param name="button">自定义按钮</param>
        /// <param name="image">自定义图标</param>
        public MessageBoxDialog(String message, String caption, CustomMessageBoxButton button, CustomMessageBoxImage image)
        {
            this.BindDataContext(this);
            Message = message;
            Caption = caption;
            // ShowImage has an empty body, so the image argument changes nothing here and
            // MessageImage keeps its markup visibility.
            this.ShowImage(image);
            this.ConfigureButtons(button);
        }
        /// <summary>
        /// 显示按钮
        /// </summary>
        /// <param name="button">消息框按钮</param>
        public void ConfigureButtons(CustomMessageBoxButton button)
        {
            // Any value other than the three listed cases, including OK, falls to the default
            // branch and shows OK alone. Focus is given to the first shown button so that keyboard
            // activation goes to it.
            switch (button)
            {
                case CustomMessageBoxButton.OKCancel:
                    OkButton.IsVisible = true;
                    OkButton.Focus();
                    CancelButton.IsVisible = true;
                    YesButton.IsVisible = false;
                    NoButton.IsVisible = false;
                    break;
                case CustomMessageBoxButton.YesNo:
                    YesButton.IsVisible = true;
                    YesButton.Focus();
                    NoButton.IsVisible = true;
                    OkButton.IsVisible = false;
                    CancelButton.IsVisible = false;
                    break;
                case CustomMessageBoxButton.YesNoCancel:
                    YesButton.IsVisible = true;
                    YesButton.Focus();
                    NoButton.IsVisible = true;
                    CancelButton.IsVisible = true;
                    OkButton.IsVisible = false;
                    break;
                default:
                    OkButton.IsVisible = true;
                    OkButton.Focus();
                    YesButton.IsVisible = false;
                    NoButton.IsVisible = false;
                    CancelButton.IsVisible = false;
                    break;
            }
        }
        private void ShowImage(CustomMessageBoxImage image)
        {
        }

        /// <summary>
        /// OK按钮单击事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void btOK_Click(object? sender, RoutedEventArgs e)
        {
            // The result is stored before closing, so GetResult called after the window closes
            // reports the pressed button.
            SetResult(CustomMessageBoxResult.OK);
            CloseWindow();
        }
        /// <summary>
        /// Cancel按钮单击事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void btCancel_Click(object? sender, RoutedEventArgs e)
        {
            SetResult(CustomMessageBoxResult.Cancel);
            CloseWindow();
        }
        /// <summary>
        /// No按钮单击事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void btNo_Click(object? sender, RoutedEventArgs e)
        {
            SetResult(CustomMessageBoxResult.No);
            CloseWindow();
        }
        /// <summary>
        /// Yes按钮单击事件
        /// </summary>
        /// <param name="sender">事件源</param>
        /// <param name="e">事件</param>
        private void btYes_Click(object? sender, RoutedEventArgs e)
        {
            SetResult(CustomMessageBoxResult.Yes);
            CloseWindow();
        }
        /// <summary>
        /// 关闭窗口
        /// </summary>
        private void CloseWindow()
        {       
            // A mouse click leaves isEscEnter false, so the window closes at once. If a click
            // arrives while a key is held, the close is deferred to Window_KeyUp. For example,
            // with Enter on the focused OK button, KeyDown sets isEscEnter, the click sets
            // escEnterflag, and the release of Enter closes the window.
            if (!isEscEnter)
            {
                this.Close();               
            }
            else
            {
                escEnterflag = true;
            }
        }
        /// <summary>
        /// 按下按键时记录按键状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyDown(object? sender, KeyEventArgs e)
        {
            // Tab and System keys do not arm the deferral, so moving focus or pressing system key
            // combinations does not change how a later click closes the window.
            if (e.Key != Key.Tab && e.Key != Key.System)
            {
                isEscEnter = true;

            }
        }  
        /// <summary>
        /// 按键松开时关闭当前提示窗体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_KeyUp(object? sender, KeyEventArgs e)
        {
            // The window closes only if a button handler ran while the key was down. Releasing any
            // other key just clears isEscEnter.
            if (escEnterflag)
            {

                this.Close();
            }
            // Cleared on every key release, so a later mouse click closes the window immediately
            // again.
            isEscEnter = false;
        }
        /// <summary>
        /// Set on key-down and cleared on key-up. While it is true, CloseWindow only sets
        /// escEnterflag instead of closing.
        /// </summary>
        private bool isEscEnter;
        /// <summary>
        /// Once set it is never cleared, because the next key release closes the window.
        /// </summary>
        private bool escEnterflag;

        #region INotifyPropertyChanged Members
        /// <summary>
        /// property change event
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// do property changed
        /// </summary>
        /// <param name="propertyName">property name</param>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The handler is copied to a local, so a subscriber that detaches between the null
            // check and the call cannot make the call hit null.
            PropertyChangedEventHandler? handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
    
}
