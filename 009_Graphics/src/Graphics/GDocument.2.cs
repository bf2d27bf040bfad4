using System;
using System.Collections.Generic;
using System.Threading;
using Editors;
using Graphics.Objects;
using Graphics.Objects.ChartObjects;
using Graphics.Objects.Properties;
using Graphics.Objects.ScriptObjects;
using Kernel.Logic;
using ConfigSuite.Security;
using Kernel.Security;
using Kernel.Tag;
using Graphics.Dialogs;
using Graphics.Dialogs.Controls;
using System.ComponentModel;

namespace Graphics
{
    /// <summary>
    /// Represents a document containing multiple Graphic objects which capable of being opened in the Designer and viewed by the Display.
    /// </summary>
    public partial class GDocument : AbstractDocument, IGDocumentWrapper, IGraphicSecurity, IEventHandler
    {
        #region Constructors

        /// <summary>
        /// Initializes the permissions and registers the event handlers of this document.
        /// </summary>
        private void InitializePermissions()
        {
            // don't do this if we are saving as html
            if( SAVE_HTML_THREAD_NAME == Thread.CurrentThread.Name )
                return;

            // initialize security values once, since they are going to be overwritten by the
            // ones inside the document after it loads
            if( m_oCanCloseThisGraphicPermissions == null )
                m_oCanCloseThisGraphicPermissions = new LocalSecurityConfig( EPermissionType.CloseThisGraph );
            if( m_oCanEditDoActionPermissions == null )
                m_oCanEditDoActionPermissions = new LocalSecurityConfig( EPermissionType.EditDoAction );
            if( m_oCanOpenThisGraphicPermissions == null )
                m_oCanOpenThisGraphicPermissions = new LocalSecurityConfig( EPermissionType.OpenThisGraph );

            m_oCanCloseThisGraphicPermissions.RegisterOnConfigurePermissions( ConfigurePermissions );
            m_oCanEditDoActionPermissions.RegisterOnConfigurePermissions( ConfigurePermissions );
            m_oCanOpenThisGraphicPermissions.RegisterOnConfigurePermissions( ConfigurePermissions );
            m_oCanCloseThisGraphicPermissions.RegisterOnPropertyChanged( OnSubjectPropertyChanged );
            m_oCanEditDoActionPermissions.RegisterOnPropertyChanged( OnSubjectPropertyChanged );
            m_oCanOpenThisGraphicPermissions.RegisterOnPropertyChanged( OnSubjectPropertyChanged );

            ScreenTags.RegisterOnPropertyChanged( OnScreenTagChanged2 );
            ScreenTags.RegisterOnPropertyChanging( OnScreenTagChanging2 );

            titleExpr.RegisterOnAcceptExpressionValueEvent( Title_AcceptExpressionValueEvent );
            titleExpr.RegisterOnPropertyChanged( OnSubjectPropertyChanged );

            propCache.SetNotificationChanges( true );
            propCache.RegisterOnPropertyChanged( OnSubjectPropertyChanged );

            UpdateSecurity();
        }

        private void OnScreenTagChanging2(object sender, PropertyChangingEventArgs e)
        {
            SetChanging("ScreenTag");
        }

        private void OnScreenTagChanged2(object sender, PropertyChangedEventArgs e)
        {
            if( e.PropertyName == "BlankScreenTagItem" )
            {

                if(ScreenTags.Items.Count > 0)
                    ScreenTags.Items[ScreenTags.Items.Count - 1].RegisterAcceptNameValue( ValidateTagName );
            }

            SetChanged("ScreenTag"); 

        }

        /// <summary>
        /// Configures the permissions for this object depending on the permission type. 
        /// </summary>
        /// <param name="sender">The PermissionConfiguration instance which is configuring its Default Permissions.</param>
        private void ConfigurePermissions(LocalSecurityConfig sender)
        {
            // don't do this if we are saving as html
            if( SAVE_HTML_THREAD_NAME == Thread.CurrentThread.Name )
                return;

            // Get the default permissions for this object
            List<PermissionConfig> secList = null;

            switch ( sender.Type )
            {
                case EPermissionType.OpenThisGraph:
                {
                    secList = PermissionHandler.getCanOpenGraphicsPermissions( this );

                    m_oCanOpenThisGraphicPermissions.PermissionSource = secList;
                    break;
                }
                case EPermissionType.EditDoAction:
                {
                    secList = PermissionHandler.getCanEditDoActionPermissions( this );

                    m_oCanEditDoActionPermissions.PermissionSource = secList;
                    break;
                }
                case EPermissionType.CloseThisGraph:
                {
                    secList = PermissionHandler.getCanCloseGraphicsPermissions( this );

                    m_oCanCloseThisGraphicPermissions.PermissionSource = secList;
                    break;
                }                
            }
        }

        /// <summary>
        /// Updates all of the PropertyConfiguration objects found within this document.
        /// This function should be called if:
        ///  - This document has been opened in the designer 
        ///    - Should only be done for the first screen
        ///  - This document has completed loading in the display
        ///  - This document is closing
        /// </summary>
        public void UpdateSecurity()
        {
            // don't do this if we are saving as html
            if( SAVE_HTML_THREAD_NAME == Thread.CurrentThread.Name )
                return;

            try
            {
                List<PermissionConfig> secList = null;

                // Update permission collections depending on the type
                if( m_oCanEditDoActionPermissions != null )
                {
                    secList = PermissionHandler.getCanEditDoActionPermissions( this );
                    m_oCanEditDoActionPermissions.PermissionSource = secList;
                    m_oCanEditDoActionPermissions.canUpdateSource = true;
                    m_oCanEditDoActionPermissions.UpdateItemsSource();
                }

                if( m_oCanCloseThisGraphicPermissions != null )
                {
                    secList = PermissionHandler.getCanCloseGraphicsPermissions( this );
                    m_oCanCloseThisGraphicPermissions.PermissionSource = secList;
                    m_oCanCloseThisGraphicPermissions.canUpdateSource = true;
                    m_oCanCloseThisGraphicPermissions.UpdateItemsSource();
                }

                if( m_oCanOpenThisGraphicPermissions != null )
                {
                    secList = PermissionHandler.getCanOpenGraphicsPermissions( this );
                    m_oCanOpenThisGraphicPermissions.PermissionSource = secList;
                    m_oCanOpenThisGraphicPermissions.canUpdateSource = true;
                    m_oCanOpenThisGraphicPermissions.UpdateItemsSource();
                }

                IEnumerator<IGraphicObject> _graphicObjectsEnumerator = null;
                try
                {
                    // Retrieve all of the property configurations found in this document.
                    _graphicObjectsEnumerator = Items.GetEnumerator();
                    while( _graphicObjectsEnumerator.MoveNext() )
                    {
                        var _graphicObject = _graphicObjectsEnumerator.Current as AbstractGObject;
                        _graphicObject?.UpdateSecurity();
                    }
                }
                finally
                {
                    // Dispose the enumerator.
                    _graphicObjectsEnumerator?.Dispose();
                    _graphicObjectsEnumerator = null;
                }
            }
            #region Catch block
            catch
            {
#if DEBUG
                throw;
#else
#endif
            }
            #endregion
        }

        private void OnIgnoredEvent(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
