# An example Lagrange configuration: five taxa on one tree with branch lengths, in two areas.
data = {
 'area_labels': ['A', 'B'],
 'newick_trees': [{'name': 'Tree0',
                   'newick': '((Alpha:1,Beta:1):2,((Gamma:1,Delta:1):1,Epsilon:2):1);',
                   'root_age': 3.0}],
 'taxa': ['Alpha',
          'Beta',
          'Gamma',
          'Delta',
          'Epsilon'],
 'taxon_range_data': {'Alpha': (0,),
                      'Beta': (0,),
                      'Delta': (0, 1),
                      'Epsilon': (0,),
                      'Gamma': (0, 1)}}
