/*
 * Holds a diagram id and diagram type together with a list of connecting diagram items and an
 * operator string. All four values are plain get/set properties without validation. The
 * constructor fixes the id and type and starts with an empty item list.
 */
using System;
using System.Collections.Generic;
using RuleBasedSystemEditor.Objects;
using Kernel;
using Kernel.Helpers;

namespace RuleBasedSystemEditor.Properties
{
    public class SvConnectorsTo
    {
        #region Private vars

        private Guid _guid;
        private DiagramTypesEnum _type;
        private List<IDiagramItem> _itemsConnecting; 
        private string _nextOperator;

        #endregion

        #region Public vars 

        public Guid Id 
        {
            get => _guid;
            set => _guid = value;
        }

        public DiagramTypesEnum Type
        {
            get => _type;
            set => _type = value;
        }


        public List<IDiagramItem> ItemsConnecting
        {
            get => _itemsConnecting;
            // Assigning replaces the whole list reference, so null can be stored here despite the
            // constructor's empty list.
            set => _itemsConnecting = value;
        }

        public string NextOperator
        {
            get => _nextOperator;
            // The constructor never sets this, so it stays null until a caller assigns it.
            set => _nextOperator = value;
        }

        #endregion

        #region Constructor

        public SvConnectorsTo(Guid id, DiagramTypesEnum type)
        {
            Id = id;
            // Created here so callers can add items right after construction without a null check.
            ItemsConnecting = new List<IDiagramItem>();
            Type = type;
        }

        #endregion
    }
}
