/*
 * Builds SQL text for label printing by turning field identifiers, or the characters of a barcode
 * mask, into column fragments appended to a SELECT builder, plus joins appended once each to a
 * FROM builder. The result is SELECT, FROM and WHERE concatenated. CrearConsultaBasicaLineaDoc
 * sets up a query over one document line with the aliases ld and d, which most fragments refer to.
 * GetConsultaCamposDisponibles and its ConDescripciones variant build no base of their own, so a
 * base must be created before them. The article, barcode and traceability methods build their own
 * base first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DRADEVO.Entities;

namespace DRADEVO.DataService {

	/// <summary>
	/// Builds label and barcode queries from three parts (SELECT, FROM, WHERE) held across calls.
	/// The isTabla flags stop a table from being joined twice; they are reset only by
	/// InicializarVariables, so a join added in one call counts as present in the next until a
	/// base query is rebuilt.
	/// </summary>
	public class SqlEtiquetasBuilder {

		#region VARIABLES

		/// <summary>
		/// The three builders start null and are replaced, never cleared, by the methods that build
		/// a base. Methods that only append use whatever builders the last base call left.
		/// </summary>
		private StringBuilder sbSelect;
		private StringBuilder sbFrom;
		private StringBuilder sbWhere;
		bool isTablaArticuloIncluded;
		/// <summary>
		/// Besides marking the join, this flag means the WHERE holds an IN list that is still open
		/// and must be closed with ")".
		/// </summary>
		bool isTablaArticuloDescripcionIncluded;
		bool isTablaDocumentoIncluded;
		bool isTablaSeccionIncluded;
		bool isTablaArticuloReferenciaIncluded;
		bool isTablaUsuarioIncluded;
		private bool isTablaCodigoBarrasIncluded;

		#endregion


		#region METODOS PUBLICOS


		/// <summary>
		/// Each identifier is tested against the ranges 100–110, 150–155, 500–504, 530–534 and
		/// 550–551, and then against its switch. Identifiers outside these ranges, or inside a
		/// range with no matching case, add nothing. For fields 100 then 105 the SELECT gains
		/// ",a.Codigo ,a.Descripcion ", and only one Articulo join is added because the flag is set
		/// on the first call.
		/// </summary>
		public string GetConsultaCamposDisponibles(int idLineaDoc, IEnumerable<ElementoEtiqueta> elementosCampo) {

			foreach (ElementoEtiqueta elemento in elementosCampo) {

				long idCampoDisponible = elemento.IdCampoDisponible;

				//CampoArticulo:
				if (idCampoDisponible >= 100 && idCampoDisponible <= 110) {
					switch (idCampoDisponible) {
						//IdCampoArticuloCodigo
						case 100:
							this.sbSelect.Append(",a.Codigo ");
							this.AddTablaArticulo();
							break;
						//IdCampoArticuloReferencia
						case 101:
							this.sbSelect.Append(",ar.Referencia ");
							if (!isTablaArticuloReferenciaIncluded) {
								
								// The join is keyed on ld.IdArticulo, so it needs the
								// line-document base query. The article query joins on
								// a.IdArticulo instead.
								this.sbFrom.AppendLine("LEFT JOIN ArticuloReferencia ar ON ar.IdArticulo = ld.IdArticulo ");

								isTablaArticuloReferenciaIncluded = true;
							}
							break;
						//IdCampoArticuloDescripcion
						case 105:
							this.sbSelect.Append(",a.Descripcion ");
							this.AddTablaArticulo();
							break;
						//IdCampoArticuloFechaHoy
						case 106:
							// GETDATE() is evaluated by the database when the query runs. The
							// alias gives the column a name the reader can look up.
							this.sbSelect.Append(",GETDATE() as Now ");
							break;
						//IdCampoLineaDocumentoTara
						case 102:
							this.sbSelect.Append(",ld.Tara ");
							break;
						//IdCampoArticuloCaducidad
						case 103:
							this.sbSelect.Append(",a.ConsumoPreferente ");
							this.AddTablaArticulo();
							break;
						//IdCampoArticuloFechaEnvasado
						case 104:
							this.sbSelect.Append(",a.Caducidad ");
							this.AddTablaArticulo();
							break;
						//IdCampoArticuloIngredientes
						case 110:
							this.sbSelect.Append(",a.Ingredientes ");
							this.AddTablaArticulo();
							break;
						//IdCampoLineaDocumentoLote
						case 107:
							this.sbSelect.Append(",ld.Lote ");
							break;
						//IdCampoLineaDocumentoOrden
						case 108:
							this.sbSelect.Append(",ld.Orden ");
							break;
					}
				} else if (idCampoDisponible <= 155 && idCampoDisponible >= 150) {
					//CampoLineaDocumento:
					switch (idCampoDisponible) {
						//IdCampoLineaDocumentoPeso
						case 150:
							// This is the only case that adds more than one column: weight, units
							// and the IsVentaPorPeso column, all from the line.
							this.sbSelect.Append(",ld.Peso, ");
							this.sbSelect.Append("ld.Unidades, ");
							this.sbSelect.Append("ld.IsVentaPorPeso ");
							break;
						//IdCampoLineaDocumentoPrecio
						case 151:
							this.sbSelect.Append(",ld.Precio ");
							break;
						//IdCampoLineaDocumentoDescuento
						case 152:
							this.sbSelect.Append(",ld.Descuento ");
							break;
						//IdCampoLineaDocumentoImporte
						case 153:
							this.sbSelect.Append(",ld.ImporteConImpuestos ");
							break;
						//IdCampoLineaDocumentoImporteSinImpuestos
						case 154:
							this.sbSelect.Append(",ld.Importe ");
							break;
						//IdCampoLineaDocumentoPesoEscurrido
						case 155:
							this.sbSelect.Append(",ld.PesoEscurrido ");
							break;
					}
				} else if (idCampoDisponible <= 504 && idCampoDisponible >= 500) {
					//CampoDocumento:
					switch (idCampoDisponible) {
						//IdCampoDocumentoTerminal
						case 500:
							this.sbSelect.Append(",d.NumeroTerminal ");
							break;
						//IdCampoDocumentoSeccion
						case 501:
							// s.Codigo needs Seccion, which AddTablaSeccion joins through
							// d.IdSeccion from the base query.
							this.sbSelect.Append(",s.Codigo ");
							this.AddTablaSeccion();
							break;
						//IdCampoDocumentoNumero:
						case 502:
							this.sbSelect.Append(",d.Numero ");
							break;
						//IdCampoDocumentoFecha:
						case 503:
							this.sbSelect.Append(",d.Fecha ");
							break;
						//IdCampoDocumentoHora:
						case 504:
							this.sbSelect.Append(",d.Hora ");
							break;
					}
				} else if (idCampoDisponible <= 534 && idCampoDisponible >= 530) {
					switch (idCampoDisponible) {
						//IdCampoDocumentoTotalBruto
						case 530:
							this.sbSelect.Append(",d.TotalBruto ");
							break;
						//IdCampoDocumentoDescuento
						case 531:
							this.sbSelect.Append(",d.PorcentajeDescuento ");
							break;
						//IdCampoDocumentoTotalDescuento
						case 532:
							this.sbSelect.Append(",d.TotalDescuento ");
							break;
						//IdCampoDocumentoTotalImpuestos
						case 533:
							this.sbSelect.Append(",d.TotalImpuestos ");
							break;
						//IdCampoDocumentoTotalNeto
						case 534:
							this.sbSelect.Append(",d.TotalNeto ");
							break;
					}
				} else if (idCampoDisponible <= 551 && idCampoDisponible >= 550) {
					switch (idCampoDisponible) {
						//IdCampoUsuarioCodigo
						case 550:
							this.sbSelect.Append(",u.Codigo ");
							this.AddTablaUsuario();
							break;
						//IdCampoUsuarioNombre
						case 551:
							this.sbSelect.Append(",u.Nombre ");
							this.AddTablaUsuario();
							break;
					}
				}	//else if
			}	//foreach
			
			//montaje de consulta
			string consulta =	sbSelect.ToString() + 
								sbFrom.ToString() + 
								sbWhere.ToString()				
								;			
			
			// No separators are needed between the three parts, because every fragment appended
			// above ends in a space or a line break.
			return consulta;
		}	//metodo


		/// <summary>
		/// Handles only identifiers 111–120 and maps each one to description line number id − 111,
		/// so 111 gives 0 and 120 gives 9. Only one ad.Descripcion column is selected. When several
		/// line numbers are requested, the query returns one row per matching description line
		/// rather than one column each.
		/// </summary>
		public string GetConsultaCamposDisponiblesConDescripciones(IEnumerable<ElementoEtiqueta> elementosCampo) {

			foreach (ElementoEtiqueta elemento in elementosCampo) {

				long idCampoDisponible = elemento.IdCampoDisponible;

				if (idCampoDisponible <= 120 && idCampoDisponible >= 111) {

					switch (idCampoDisponible) {
						//IdCampoArticuloDescripcion1:
						case 111:
							AddTablaArticuloDescripcion(0, 111);
							break;
						//IdCampoArticuloDescripcion2:
						case 112:
							AddTablaArticuloDescripcion(1, 112);
							break;
						//IdCampoArticuloDescripcion3:
						case 113:
							AddTablaArticuloDescripcion(2, 113);
							break;
						//IdCampoArticuloDescripcion4:
						case 114:
							AddTablaArticuloDescripcion(3, 114);
							break;
						//IdCampoArticuloDescripcion5:
						case 115:
							AddTablaArticuloDescripcion(4, 115);
							break;
						//IdCampoArticuloDescripcion6:
						case 116:
							AddTablaArticuloDescripcion(5, 116);
							break;
						//IdCampoArticuloDescripcion7:
						case 117:
							AddTablaArticuloDescripcion(6, 117);
							break;
						//IdCampoArticuloDescripcion8:
						case 118:
							AddTablaArticuloDescripcion(7, 118);
							break;
						//IdCampoArticuloDescripcion9:
						case 119:
							AddTablaArticuloDescripcion(8, 119);
							break;
						//IdCampoArticuloDescripcion10:
						case 120:
							AddTablaArticuloDescripcion(9, 120);
							break;
					}
				}
			}	//foreach

			// Closes the IN list opened by AddTablaArticuloDescripcion. For fields 111 and 113 the
			// WHERE gains " AND ad.NumLinea IN (0,2)". It is added only when the list was opened.
			if (isTablaArticuloDescripcionIncluded) {
				this.sbWhere.AppendLine(")");
			}

			//montaje de consulta
			string consulta = sbSelect.ToString() +
								sbFrom.ToString() +
								sbWhere.ToString()
								;

			return consulta;
		}


		/// <summary>
		/// Rebuilds the line-document base and joins the traceability fields of the line's record.
		/// This returns one row per field, with its type id and value. Because the join is INNER, a
		/// line with no matching record returns no rows.
		/// </summary>
		public string GetConsultaCamposDisponiblesTrazabilidad(int idLineaDoc) {

			//consulta basica
			CrearConsultaBasicaLineaDoc(idLineaDoc);

			this.sbSelect.Append(",tcf.IdCampoTipoFicha, tcf.Valor ");

			sbFrom.AppendLine("INNER JOIN TRAZA_CampoFicha tcf ON tcf.IdFicha = ld.IdFichaTrazabilidad ");

			string consulta = sbSelect.ToString() + sbFrom.ToString() + sbWhere.ToString();
			
			return consulta;
		}


		/// <summary>
		/// A standalone query on the traceability fields of one record, with no joins. It replaces
		/// all three builders but leaves the join flags unchanged.
		/// </summary>
		public string GetConsultaCamposDisponiblesTrazabilidadEtiquetaTotal(int idFicha) {

			sbSelect = new StringBuilder("SELECT tcf.IdCampoFicha, tcf.IdFicha, tcf.IdCampoTipoFicha, tcf.Valor ");
			sbFrom = new StringBuilder("FROM TRAZA_CampoFicha tcf ");
			sbWhere = new StringBuilder("WHERE tcf.IdFicha='" + idFicha + "'");
			
			string consulta = sbSelect.ToString() + sbFrom.ToString() + sbWhere.ToString();

			return consulta;
		}


		/// <summary>
		/// Resets the flags and builds a base on Articulo alone, so article columns need no join.
		/// The referencing join is keyed on a.IdArticulo. Line-level identifiers in the range (102,
		/// 106–109) match no case here and add nothing.
		/// </summary>
		public string GetConsultaCamposArticulo(int idArticulo, IEnumerable<ElementoEtiqueta> elementosCampo) {

			InicializarVariables();

			// a.Codigo is already in the base SELECT, so field 100 adds it a second time.
			sbSelect = new StringBuilder("SELECT a.IdArticulo, a.Codigo ");
			sbFrom = new StringBuilder("FROM Articulo a ");
			sbWhere = new StringBuilder("WHERE a.IdArticulo='" + idArticulo + "'");

			foreach (ElementoEtiqueta elemento in elementosCampo) {

				long idCampoDisponible = elemento.IdCampoDisponible;

				//CampoArticulo:
				if (idCampoDisponible <= 110 && idCampoDisponible >= 100) {
					switch (idCampoDisponible) {
						//IdCampoArticuloCodigo
						case 100:
							this.sbSelect.Append(",a.Codigo ");
							break;
						//IdCampoArticuloReferencia
						case 101:
							this.sbSelect.Append(",ar.Referencia ");
							if (!isTablaArticuloReferenciaIncluded) {
								this.sbFrom.AppendLine("LEFT JOIN ArticuloReferencia ar ON ar.IdArticulo = a.IdArticulo ");
								
								isTablaArticuloReferenciaIncluded = true;
							}
							break;
						//IdCampoArticuloDescripcion
						case 105:
							this.sbSelect.Append(",a.Descripcion ");
							break;
						//IdCampoArticuloCaducidad
						case 103:
							this.sbSelect.Append(",a.ConsumoPreferente ");
							break;
						//IdCampoArticuloFechaEnvasado
						case 104:
							this.sbSelect.Append(",a.Caducidad ");
							break;
						//IdCampoArticuloIngredientes
						case 110:
							this.sbSelect.Append(",a.Ingredientes ");
							break;
					}
				}
			}	//foreach

			//montaje de consulta
			string consulta = sbSelect.ToString() +
								sbFrom.ToString() +
								sbWhere.ToString()	
								;
			
			return consulta;
		}


		/// <summary>
		/// Reads the mask one character at a time and handles each distinct character once.
		/// Matching is case-sensitive. Characters with no case, and those whose case only breaks,
		/// add nothing. For a mask such as "CCCCCWWWWW", the SELECT gains ",a.Codigo " once and
		/// ",ld.Peso " once. 'W' and 'D' both add ld.Peso, and 'I' and 'J' both add
		/// ld.ImporteConImpuestos, so a mask containing both letters of a pair selects that column
		/// twice.
		/// </summary>
		public string GetConsultaCamposCodigosBarrasLineaDoc(int idLineaDoc, ConfigCodigoBarras configCodigoBarras) {

			InicializarVariables();

			CrearConsultaBasicaLineaDoc(idLineaDoc);

			List<char> listaCaracteresSeleccionados = new List<char>();
			char caracter;
			string mascara = configCodigoBarras.Mascara;

			foreach (char c in mascara) {

				// Skips characters already handled, so repeated mask positions add their column
				// only once.
				if (listaCaracteresSeleccionados.Contains(c)) {
					continue;
				}

				caracter = c;
				switch (caracter) {
					case 'I':	//=pvp
						sbSelect.Append(",ld.ImporteConImpuestos ");
						break;

					case 'J':	//=pvp
						sbSelect.Append(",ld.ImporteConImpuestos ");
						break;

					case 'W':	//=peso en gramos
					case 'D':	//=peso en gramos
						sbSelect.Append(",ld.Peso ");
						break;

					case 'U':
						sbSelect.Append(",ld.Unidades ");
						break;

					case 'C':
						sbSelect.Append(",a.Codigo ");
						AddTablaArticulo();
						break;

					case 'T':	//=codigo del documento
						sbSelect.Append(",d.Numero ");
						break;

					case 'N':	//=Numero del terminal
						sbSelect.Append(",d.NumeroTerminal ");
						break;

					case 'Y':	//=Codigo del canal
						sbSelect.Append(",s.Codigo ");
						AddTablaSeccion();
						break;

					case 'V':	//=Codigo del usuario
						sbSelect.Append(",u.Codigo ");
						AddTablaUsuario();
						break;

					case 'L':	//=Codigo del lote
						sbSelect.Append(",ld.Lote ");
						break;

					case 'O':	//=Codigo de la orden
						sbSelect.Append(",ld.Orden ");
						break;

					case 'E':

						// The barcode join is INNER and keyed on the article. A line whose article
						// has no barcode returns no row, and an article with several barcodes
						// returns one row per barcode.
						sbSelect.Append(",cb.CodigoBarra ");
						AddTablaCodigoBarras(idLineaDoc);
						break;

					case ' ':

						break;

					case 'F':	//=Estado de documento

						break;

					case 'G':	//=fecha del doc
						break;

					case 'H':	//=hora del doc
						break;

					case 'K':	//=contador de impresion
						break;

					case 'M':	//=numero de la mesa
						break;

					case 'P':	//todos los precios sin IVA
						break;

					case 'Q':	//todos los precios con IVA
						break;

					case 'R':
						break;

					case 'S':

						break;

					case 'X':
						break;

				}	//switch

				// A character is recorded after the switch whether or not it added anything, so
				// later occurrences are skipped.
				listaCaracteresSeleccionados.Add(c);

			}	//foreach

			//montaje de consulta
			string consulta =	sbSelect.ToString() +
								sbFrom.ToString() +
								sbWhere.ToString()
								;

			return consulta;
		}


		#endregion


		#region METODOS PRIVADOS


		/// <summary>
		/// Replaces all three builders and resets the join flags.
		/// </summary>
		public void CrearConsultaBasicaLineaDoc(int idLineaDoc) {

			InicializarVariables();

			// The aliases ld and d defined here are the names every column fragment and join
			// helper refers to.
			this.sbSelect = new StringBuilder("SELECT ld.IdLineaDocumento, d.IdSeccion ");

			this.sbFrom = new StringBuilder("FROM LineaDocumento ld ");
			this.sbFrom.AppendLine("INNER JOIN Documento d ON d.IdDocumento = ld.IdDocumento ");

			// idLineaDoc is an int, so it goes in unquoted. For 42 this gives "WHERE
			// ld.IdLineaDocumento=42 ". The trailing space lets " AND ad.NumLinea IN (" follow
			// directly.
			this.sbWhere = new StringBuilder("WHERE ld.IdLineaDocumento=" + idLineaDoc + " ");
		}


		private void CrearConsultaBasicaDoc(int idDoc) {

			this.sbSelect = new StringBuilder("SELECT d.IdDocumento, d.IdSeccion ");

			this.sbFrom = new StringBuilder("FROM Documento d ");

			this.sbWhere = new StringBuilder("WHERE d.IdDocumento=" + idDoc + " ");
		}
	

		/// <summary>
		/// A LEFT JOIN keeps the line even when no article matches, and the a columns then come
		/// back null.
		/// </summary>
		private void AddTablaArticulo() {
			if (!this.isTablaArticuloIncluded) {

				this.sbFrom.AppendLine("LEFT JOIN Articulo a ON a.IdArticulo = ld.IdArticulo ");

				isTablaArticuloIncluded = true;
			}
		}


		private void AddTablaDocumento () {
			if (!this.isTablaDocumentoIncluded) {

				this.sbFrom.AppendLine("INNER JOIN Documento d ON " +
										"Documento.IdDocumento = LineaDocumento.IdDocumento ");

				isTablaDocumentoIncluded = true;
			}
			

		}


		/// <summary>
		/// An INNER JOIN through d.IdSeccion drops the row when the document's section has no match
		/// in Seccion.
		/// </summary>
		private void AddTablaSeccion () {
			if (!this.isTablaSeccionIncluded) {
				
				this.sbFrom.AppendLine("INNER JOIN Seccion s ON s.IdSeccion = d.IdSeccion ");

				isTablaSeccionIncluded = true;
			}
			

		}


		/// <summary>
		/// A LEFT JOIN keeps the line when no user matches, so the u columns may be null.
		/// </summary>
		private void AddTablaUsuario() {
			if (!this.isTablaUsuarioIncluded) {

				this.sbFrom.AppendLine("LEFT JOIN Usuario u ON u.IdUsuario = ld.IdUsuario ");

				isTablaUsuarioIncluded = true;
			}	
		}


        /// <summary>
        /// The first call adds the column, the join and the opening of the IN list. Each later call
        /// only adds ",n". The list stays open until the caller appends ")", which only
        /// GetConsultaCamposDisponiblesConDescripciones does. A repeated identifier repeats its
        /// number in the list, which IN tolerates.
        /// </summary>
        private void AddTablaArticuloDescripcion(int numLinea, int idCampoDisponible) {

            if (!isTablaArticuloDescripcionIncluded) {

                this.sbSelect.Append(",ad.Descripcion ");

                this.sbFrom.AppendLine("LEFT JOIN ArticuloDescripcion ad ON ad.IdArticulo = ld.IdArticulo ");

                this.sbWhere.Append(" AND ad.NumLinea IN (" + numLinea);

                isTablaArticuloDescripcionIncluded = true;

            } else {

                this.sbWhere.Append("," + numLinea);

            }
		}

        private void AddTablaCodigoBarras(int idLineaDoc) {
            
            // The barcode join is added at most once between resets, however many 'E' characters
            // the mask has.
            if (!this.isTablaCodigoBarrasIncluded) {
                sbFrom.AppendLine("INNER JOIN CodigoBarra cb ON ld.IdArticulo=cb.IdArticulo ");

                isTablaCodigoBarrasIncluded = true;
            }

        }


		#endregion


		/// <summary>
		/// Clears every join flag but leaves the builders untouched. Every caller in the class then
		/// replaces all three builders, so stale joins and flags never disagree.
		/// </summary>
		private void InicializarVariables () {

			this.isTablaArticuloIncluded = false;
			this.isTablaArticuloDescripcionIncluded = false;
			this.isTablaDocumentoIncluded = false;
			this.isTablaSeccionIncluded = false;
			this.isTablaArticuloReferenciaIncluded = false;
			this.isTablaUsuarioIncluded = false;
			this.isTablaCodigoBarrasIncluded = false;

		}

	}

}
